/*
 * Reads and writes STDF V4 test-data records on a stream. For reading, get_record takes the 4-byte
 * header, loads the whole record body into buf, and the small field readers then walk pos through
 * buf in field order; once the record runs out they return a per-field missing value. For writing,
 * each write_record overload appends fields to the in-memory body and flush puts the header with
 * the measured length in front of it. Both directions share bigEndian, which is set only when a
 * FAR is read or written, so the FAR has to be the first record handled.
 */
using System;
using System.IO;
using System.Text;

namespace galmeTec
{
    // STDF V4 reader and writer
    class stdfHelper
    {
        /// <summary>
        /// The mode value is never read; passing any SHARE_MODE only selects the writer
        /// constructor.
        /// </summary>
        public enum SHARE_MODE
        {
            R_SHARE
        }

        // STDF V4 record table: record_type is the position in it
        private static readonly string[] recNames = { "FAR", "ATR", "MIR", "MRR", "PCR", "HBR", "SBR", "PMR", "PGR", "PLR",
            "RDR", "SDR", "WIR", "WRR", "WCR", "PIR", "PRR", "TSR", "PTR", "MPR", "FTR", "BPS", "EPS", "GDR", "DTR" };
        /// <summary>
        /// Each code is REC_TYP * 256 + REC_SUB at the same index as its name in recNames, e.g. PTR
        /// is 15 * 256 + 10 = 3850 and MIR is 1 * 256 + 10 = 266.
        /// </summary>
        private static readonly int[] recCodes = { 10, 20, 266, 276, 286, 296, 306, 316, 318, 319,
            326, 336, 522, 532, 542, 1290, 1300, 2590, 3850, 3855, 3860, 5130, 5140, 12810, 12830 };
        /// <summary>
        /// U*4 time fields count seconds from this point, both when read and when written.
        /// </summary>
        private static readonly DateTime epoch = new DateTime(1970, 1, 1);

        /// <summary>
        /// The same stream serves both directions; logClose closes it.
        /// </summary>
        private Stream fs;
        /// <summary>
        /// Stays false (little endian) until a FAR with CPU_TYPE 1 is read or written, and is then
        /// used for every later field.
        /// </summary>
        private bool bigEndian;
        /// <summary>
        /// Holds the body of the record being parsed, without its 4-byte header.
        /// </summary>
        private byte[] buf;
        /// <summary>
        /// Read cursor into buf; every field reader advances it by the bytes it consumes.
        /// </summary>
        private int pos;
        /// <summary>
        /// Collects one record's fields until flush writes it out and empties it.
        /// </summary>
        private MemoryStream body;

        // reader
        public stdfHelper(Stream _fs)
        {
            // The reader leaves body null, so the write methods are not usable on this instance.
            fs = _fs;
        }

        // writer, in the byte order of the FAR's CPU_TYPE (2, little endian, until a FAR is written)
        public stdfHelper(Stream _fs, SHARE_MODE mode)
        {
            // A new writer is little endian until write_record(FAR) picks the byte order.
            fs = _fs;
            body = new MemoryStream();
        }

        public void logClose()
        {
            // Each write_record has already written its record to the stream, so nothing is held
            // back in body at this point.
            fs.Close();
        }

        public void cleanup()
        {
            // get_record allocates a new buf on the next call, but body is not recreated, so this
            // belongs after the last write.
            buf = null;
            body = null;
        }

        // reads the next record; valid is false at the end of the file or on a truncated record
        public stdf_record get_record()
        {
            stdf_record rec = new stdf_record();
            // These values, with valid left false, mark the end of file or a truncated record to
            // the caller.
            rec.record_type = -1;
            rec.record_name = "";
            byte[] h = new byte[4];
            // With throwOnEndOfStream false, ReadAtLeast returns how many bytes it got, so fewer
            // than 4 means the file ended.
            if (fs.ReadAtLeast(h, 4, false) < 4)
                return rec;
            int first = -1;
            // A FAR's REC_LEN cannot be decoded before the byte order is known, so its first body
            // byte (CPU_TYPE) is read here; 1 selects big endian and any other value little
            // endian.
            if (h[2] == 0 && h[3] == 10)
            {
                // FAR: CPU_TYPE sets the byte order
                first = fs.ReadByte();
                if (first < 0)
                    return rec;
                bigEndian = first == 1;
            }
            // Example: header bytes 02 00 give a length of 2 in little endian and 512 in big
            // endian.
            int len = bigEndian ? (h[0] << 8 | h[1]) : (h[1] << 8 | h[0]);
            buf = new byte[len];
            int off = 0;
            // Puts the CPU_TYPE byte that was already read back at the start of buf, so the FAR
            // case reads it with u1 like any other field.
            if (first >= 0 && len > 0)
            {
                buf[0] = (byte)first;
                off = 1;
            }
            // A record cut short by the end of the file comes back with valid still false.
            if (fs.ReadAtLeast(buf.AsSpan(off), len - off, false) < len - off)
                return rec;
            pos = 0;
            rec.header.rec_len = (ushort)len;
            rec.header.rec_type = h[2];
            rec.header.rec_sub = h[3];
            rec.valid = true;
            // Codes missing from recCodes give -1 and an empty name, so no case below matches and
            // the record is returned valid with only its header filled.
            rec.record_type = Array.IndexOf(recCodes, h[2] << 8 | h[3]);
            if (rec.record_type >= 0)
                rec.record_name = recNames[rec.record_type];
            switch (rec.record_name)
            {
                case "FAR":
                    rec.far.cpu_type = u1();
                    rec.far.stdf_ver = u1();
                    break;
                case "MIR":
                    rec.mir = readMIR();
                    break;
                case "PMR":
                    rec.pmr.pmr_index = u2();
                    rec.pmr.chan_type = u2();
                    rec.pmr.chan_name = cn();
                    rec.pmr.phy_name = cn();
                    rec.pmr.log_name = cn();
                    // When the record ends before these fields, head and site default to 1 instead
                    // of 0.
                    rec.pmr.head_num = u1(1);
                    rec.pmr.site_num = u1(1);
                    break;
                case "PGR":
                    rec.pgr.grp_index = u2();
                    rec.pgr.grp_name = cn();
                    rec.pgr.index_count = u2();
                    rec.pgr.pmr_index = u2s(rec.pgr.index_count);
                    break;
                case "PLR":
                    readPLR(ref rec.plr);
                    break;
                case "SDR":
                    readSDR(ref rec.sdr);
                    break;
                case "PIR":
                    rec.pir.head_num = u1();
                    rec.pir.site_num = u1();
                    break;
                case "PRR":
                    rec.prr.head_num = u1();
                    rec.prr.site_num = u1();
                    rec.prr.part_flag = u1();
                    rec.prr.num_tests = u2();
                    rec.prr.hardware_bin = u2();
                    // Missing values: software bin 65535, and coordinates 0x8000, which is -32768
                    // once cast to short.
                    rec.prr.software_bin = u2(ushort.MaxValue);
                    rec.prr.x_coord = (short)u2(0x8000);
                    rec.prr.y_coord = (short)u2(0x8000);
                    rec.prr.test_time = u4();
                    rec.prr.part_id = cn();
                    if (rec.prr.part_id == "")
                        rec.prr.part_id = "<not specified>";    // PART_ID is optional
                    rec.prr.part_txt = cn();
                    // PART_FIX is length-prefixed: one count byte, then that many bytes.
                    rec.prr.part_fix = bytes(u1());
                    break;
                case "TSR":
                    readTSR(ref rec.tsr);
                    break;
                case "PTR":
                    rec.ptr = readPTR();
                    break;
                case "MPR":
                    rec.mpr = readMPR();
                    break;
                case "FTR":
                    rec.ftr = readFTR();
                    break;
                case "BPS":
                    rec.bps.seq_name = cn();
                    break;
                case "DTR":
                    rec.dtr.text_data = cn();
                    break;
            }
            return rec;
        }

        private stdf_record_MIR readMIR()
        {
            stdf_record_MIR m = new stdf_record_MIR();
            // Example: a stored value of 86400 gives 2 January 1970.
            m.setup_t = epoch.AddSeconds(u4());
            m.start_t = epoch.AddSeconds(u4());
            m.stat_num = u1();
            // A missing mode, retest, protection or command-mode code reads as 32, the space
            // character.
            m.mode_code = u1(32);
            m.retest_code = u1(32);
            m.prot_code = u1(32);
            m.burn_time = u2(ushort.MaxValue);
            m.cmod_code = u1(32);
            m.lot_id = cn(); m.part_type = cn(); m.node_name = cn(); m.tester_type = cn();
            m.job_name = cn(); m.job_rev = cn(); m.sublot_id = cn(); m.operator_name = cn();
            m.exec_type = cn(); m.exec_ver = cn(); m.test_code = cn(); m.test_temp = cn();
            m.user_txt = cn(); m.aux_file = cn(); m.pkg_type = cn(); m.family_id = cn();
            m.date_code = cn(); m.facil_id = cn(); m.floor_id = cn(); m.proc_id = cn();
            m.oper_freq = cn(); m.spec_name = cn(); m.spec_ver = cn(); m.flow_id = cn();
            m.setup_id = cn(); m.design_rev = cn(); m.eng_lot_id = cn(); m.rom_code_id = cn();
            m.tester_sn = cn(); m.superv_id = cn();
            return m;
        }

        private void readPLR(ref stdf_record_PLR p)
        {
            p.grp_count = u2();
            int k = p.grp_count;
            p.grp_index = u2s(k);
            p.grp_mode = u2s(k);
            // bytes(k, k) returns a k-sized array even when the record ends early, with the
            // missing part left zero.
            p.grp_radx = bytes(k, k);
            p.pgm_char = cns(k);
            p.rtn_char = cns(k);
            p.pgm_chal = cns(k);
            p.rtn_chal = cns(k);
        }

        private void readSDR(ref stdf_record_SDR s)
        {
            s.head_num = u1();
            s.site_group = u1();
            s.site_count = u1();
            // Same padding: site_num always has site_count entries.
            s.site_num = bytes(s.site_count, s.site_count);
            s.hand_type = cn(); s.hand_id = cn(); s.card_type = cn(); s.card_id = cn();
            s.load_type = cn(); s.load_id = cn(); s.dib_type = cn(); s.dib_id = cn();
            s.cable_type = cn(); s.cable_id = cn(); s.cont_typ = cn(); s.cont_id = cn();
            s.laser_typ = cn(); s.laser_id = cn(); s.extr_type = cn(); s.extr_id = cn();
        }

        private void readTSR(ref stdf_record_TSR t)
        {
            t.head_num = u1();
            t.site_num = u1();
            t.test_type = u1(32);
            t.test_num = u4();
            // Counts absent from a short record read as 4294967295.
            t.exec_count = u4(uint.MaxValue);
            t.fail_count = u4(uint.MaxValue);
            t.alarm_count = u4(uint.MaxValue);
            t.test_name = cn();
            t.seq_name = cn();
            t.test_label = cn();
            // A missing OPT_FLAG reads as 255, all bits set.
            t.opt_flag = u1(255);
            t.test_time = r4();
            t.test_min = r4();
            t.test_max = r4();
            t.test_sums = r4();
            t.test_sqrs = r4();
        }

        private stdf_record_PTR readPTR()
        {
            stdf_record_PTR p = new stdf_record_PTR();
            p.test_num = u4();
            p.head_num = u1();
            p.site_num = u1();
            p.test_flag = u1();
            p.parm_flag = u1();
            p.result = r4();
            p.test_txt = cn();
            p.alarm_id = cn();
            p.opt_flag = u1(255);
            p.res_scale = (sbyte)u1();
            p.llim_scale = (sbyte)u1();
            p.hlim_scale = (sbyte)u1();
            p.low_limit = r4();
            p.hi_limit = r4();
            p.units = cn();
            p.c_resfmt = cn();
            p.c_llmfmt = cn();
            p.c_hlmfrm = cn();
            p.lo_spec = r4();
            p.hi_spec = r4();
            // no or invalid limit: -51 is the "no limit" scale
            if ((p.opt_flag & 0x50) != 0)
                p.llim_scale = -51;
            if ((p.opt_flag & 0xA0) != 0)
                p.hlim_scale = -51;
            return p;
        }

        private stdf_record_MPR readMPR()
        {
            stdf_record_MPR p = new stdf_record_MPR();
            p.test_num = u4();
            p.head_num = u1();
            p.site_num = u1();
            p.test_flag = u1();
            p.parm_flag = u1();
            p.rtn_icnt = u2();
            p.rslt_cnt = u2();
            // RTN_STAT is stored before RTN_RSLT, so the read order here follows the record layout
            // and cannot be swapped.
            p.rtn_stat = nibbles(p.rtn_icnt);
            p.rtn_rslt = new float[p.rslt_cnt];
            for (int i = 0; i < p.rslt_cnt; i++)
                p.rtn_rslt[i] = r4();
            p.test_txt = cn();
            p.alarm_id = cn();
            p.opt_flag = u1(255);
            p.res_scale = (sbyte)u1();
            p.llim_scale = (sbyte)u1();
            p.hlim_scale = (sbyte)u1();
            p.low_limit = r4();
            p.hi_limit = r4();
            p.start_in = r4();
            p.incr_in = r4();
            p.rtn_indx = u2s(p.rtn_icnt);
            p.units = cn();
            p.units_in = cn();
            p.c_resfmt = cn();
            p.c_llmfmt = cn();
            p.c_hlmfrm = cn();
            p.lo_spec = r4();
            p.hi_spec = r4();
            if ((p.opt_flag & 0x50) != 0)
                p.llim_scale = -51;
            if ((p.opt_flag & 0xA0) != 0)
                p.hlim_scale = -51;
            return p;
        }

        private stdf_record_FTR readFTR()
        {
            stdf_record_FTR f = new stdf_record_FTR();
            f.test_num = u4();
            f.head_num = u1();
            f.site_num = u1();
            f.test_flag = u1();
            f.opt_flag = u1(255);
            f.cycle_count = u4();
            f.rel_vadr = u4();
            f.rept_cnt = u4();
            f.num_fail = u4();
            // XFAIL_AD and YFAIL_AD are signed 4-byte fields; the cast reinterprets the unsigned
            // read as signed.
            f.xfail_ad = (int)u4();
            f.yfail_ad = (int)u4();
            f.vect_off = (short)u2();
            f.rtn_icnt = u2();
            f.pgm_icnt = u2();
            f.rtn_indx = u2s(f.rtn_icnt);
            f.rtn_stat = nibbles(f.rtn_icnt);
            f.pgn_indx = u2s(f.pgm_icnt);
            f.pgn_stat = nibbles(f.pgm_icnt);
            // FAIL_PIN is a bit field with a 2-byte bit count; (bits + 7) / 8 rounds up to whole
            // bytes, e.g. 10 bits take 2 bytes.
            f.fail_pin = bytes((u2() + 7) / 8);
            f.vect_name = cn();
            f.time_set = cn();
            f.op_code = cn();
            f.test_txt = cn();
            f.alarm_id = cn();
            f.prog_txt = cn();
            f.rslt_txt = cn();
            f.patg_num = u1(255);
            f.spin_map = bytes((u2() + 7) / 8);
            return f;
        }

        // unsigned field of n bytes, or the missing value past the end of the record
        private ulong un(int n, ulong miss)
        {
            // Moving pos to the end makes every later field of this record return its missing
            // value too, instead of reading a partial field.
            if (pos + n > buf.Length)
            {
                pos = buf.Length;
                return miss;
            }
            ulong v = 0;
            for (int i = 0; i < n; i++)
                v |= (ulong)buf[pos + i] << (8 * (bigEndian ? n - 1 - i : i));
            pos += n;
            return v;
        }

        private byte u1(byte miss = 0)
        {
            return (byte)un(1, miss);
        }

        private ushort u2(ushort miss = 0)
        {
            return (ushort)un(2, miss);
        }

        private uint u4(uint miss = 0)
        {
            return (uint)un(4, miss);
        }

        private float r4()
        {
            // The 4 bytes are reinterpreted as an IEEE single; a missing field gives bits 0, i.e.
            // 0.0.
            return BitConverter.Int32BitsToSingle((int)un(4, 0));
        }

        private string cn()
        {
            // A missing length byte gives 0 and so an empty string; a length beyond the record's
            // end is cut to the bytes left.
            int n = Math.Min(u1(), buf.Length - pos);
            string s = Encoding.Latin1.GetString(buf, pos, n);
            pos += n;
            return s;
        }

        // n bytes (fewer if the record ends), an array of size bytes
        private byte[] bytes(int n, int size = -1)
        {
            // When size is larger than the bytes copied, the tail of the returned array stays
            // zero.
            n = Math.Min(n, buf.Length - pos);
            byte[] b = new byte[size < 0 ? n : size];
            Array.Copy(buf, pos, b, 0, n);
            pos += n;
            return b;
        }

        private ushort[] u2s(int k)
        {
            ushort[] a = new ushort[k];
            for (int i = 0; i < k; i++)
                a[i] = u2();
            return a;
        }

        private string[] cns(int k)
        {
            string[] a = new string[k];
            for (int i = 0; i < k; i++)
                a[i] = cn();
            return a;
        }

        // j N*1 values, two to a byte, first in the low nibble
        private byte[] nibbles(int j)
        {
            // Example: j = 3 reads 2 bytes; byte 0x21 yields 1 then 2, and the third value is the
            // low nibble of the second byte.
            byte[] b = bytes((j + 1) / 2, (j + 1) / 2);
            byte[] a = new byte[j];
            for (int i = 0; i < j; i++)
                a[i] = (byte)((b[i / 2] >> (4 * (i % 2))) & 15);
            return a;
        }

        public void write_record(stdf_record_FAR r)
        {
            // Set before anything else is written so this record's header and all following
            // records use the chosen order; the two FAR fields are single bytes and look the same
            // in either order.
            bigEndian = r.cpu_type == 1;
            w(r.cpu_type, 1);
            w(r.stdf_ver, 1);
            // Each flush call passes the STDF type and subtype of its record: FAR 0/10, MIR 1/10,
            // PIR 5/10, PRR 5/20, PTR 15/10.
            flush(0, 10);
        }

        public void write_record(stdf_record_MIR m)
        {
            // Times before 1970 are written as 0; see seconds.
            w(seconds(m.setup_t), 4);
            w(seconds(m.start_t), 4);
            w(m.stat_num, 1);
            w(m.mode_code, 1);
            w(m.retest_code, 1);
            w(m.prot_code, 1);
            w(m.burn_time, 2);
            w(m.cmod_code, 1);
            foreach (string s in new string[] { m.lot_id, m.part_type, m.node_name, m.tester_type, m.job_name, m.job_rev,
                m.sublot_id, m.operator_name, m.exec_type, m.exec_ver, m.test_code, m.test_temp, m.user_txt, m.aux_file,
                m.pkg_type, m.family_id, m.date_code, m.facil_id, m.floor_id, m.proc_id, m.oper_freq, m.spec_name,
                m.spec_ver, m.flow_id, m.setup_id, m.design_rev, m.eng_lot_id, m.rom_code_id, m.tester_sn, m.superv_id })
                wcn(s);
            flush(1, 10);
        }

        public void write_record(stdf_record_PIR r)
        {
            w(r.head_num, 1);
            w(r.site_num, 1);
            flush(5, 10);
        }

        public void write_record(stdf_record_PTR p)
        {
            w(p.test_num, 4);
            w(p.head_num, 1);
            w(p.site_num, 1);
            w(p.test_flag, 1);
            w(p.parm_flag, 1);
            wr4(p.result);
            wcn(p.test_txt);
            wcn(p.alarm_id);
            w(p.opt_flag, 1);
            w((byte)p.res_scale, 1);
            // The sbyte-to-byte cast keeps the bit pattern, so the no-limit scale -51 is stored as
            // 205 and reads back as -51.
            w((byte)p.llim_scale, 1);
            w((byte)p.hlim_scale, 1);
            wr4(p.low_limit);
            wr4(p.hi_limit);
            wcn(p.units);
            wcn(p.c_resfmt);
            wcn(p.c_llmfmt);
            wcn(p.c_hlmfrm);
            wr4(p.lo_spec);
            wr4(p.hi_spec);
            flush(15, 10);
        }

        public void write_record(stdf_record_PRR r)
        {
            w(r.head_num, 1);
            w(r.site_num, 1);
            w(r.part_flag, 1);
            w(r.num_tests, 2);
            w(r.hardware_bin, 2);
            w(r.software_bin, 2);
            w((ushort)r.x_coord, 2);
            w((ushort)r.y_coord, 2);
            w(r.test_time, 4);
            wcn(r.part_id);
            wcn(r.part_txt);
            // A null PART_FIX is written as a zero count with no bytes.
            byte[] fix = r.part_fix ?? new byte[0];
            w((ulong)fix.Length, 1);
            body.Write(fix, 0, fix.Length);
            flush(5, 20);
        }

        // seconds since 1970 (U*4), 0 for earlier dates
        private static ulong seconds(DateTime t)
        {
            // Fractional seconds are dropped, and w keeps only the low four bytes of the result.
            return t > epoch ? (ulong)(t - epoch).TotalSeconds : 0;
        }

        // field of n bytes in the file's byte order
        private void w(ulong v, int n)
        {
            for (int i = 0; i < n; i++)
                body.WriteByte((byte)(v >> (8 * (bigEndian ? n - 1 - i : i))));
        }

        private void wr4(float f)
        {
            // Writes the raw IEEE bits of the float, so r4 reads back exactly the same value.
            w((uint)BitConverter.SingleToInt32Bits(f), 4);
        }

        // C*n: length byte and at most 255 characters, null as empty
        private void wcn(string s)
        {
            byte[] b = Encoding.Latin1.GetBytes(s ?? "");
            // Longer strings are cut to 255 bytes, since the length has to fit in one byte.
            int n = Math.Min(b.Length, 255);
            body.WriteByte((byte)n);
            body.Write(b, 0, n);
        }

        // header with REC_LEN, then the record
        private void flush(byte typ, byte sub)
        {
            // Only the low 16 bits of the length fit in REC_LEN.
            int len = (int)body.Length;
            fs.Write(bigEndian ? new byte[] { (byte)(len >> 8), (byte)len, typ, sub } : new byte[] { (byte)len, (byte)(len >> 8), typ, sub }, 0, 4);
            body.WriteTo(fs);
            // Emptying body keeps this record's bytes from being written again in front of the
            // next one.
            body.SetLength(0);
        }
    }
}
