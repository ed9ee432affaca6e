/*
 * Exercises stdfHelper on STDF data held in memory. Records written with write_record are read
 * back with get_record. A file built byte by byte holds records cut short and a record type the
 * reader does not know. Other cases cover the byte order chosen by the FAR's CPU_TYPE and a stream
 * that ends inside a record. get_record is expected to return records in file order, with
 * record_type telling their kind, and to return a record whose valid is false once the data runs
 * out or breaks off.
 */
using System;
using System.IO;
using Xunit;

namespace galmeTec.Tests
{
    public class StdfHelperTests
    {
        [Fact]
        public void roundTrip()
        {
            MemoryStream ms = new MemoryStream();
            // The constructor with a share mode is used to write; the reader is created later on
            // the same stream.
            stdfHelper sh = new stdfHelper(ms, stdfHelper.SHARE_MODE.R_SHARE);
            // The FAR goes first, and its CPU_TYPE sets the byte order of everything after it: 2
            // is little-endian in STDF.
            stdf_record_FAR far = default(stdf_record_FAR);
            far.cpu_type = 2;
            far.stdf_ver = 4;
            sh.write_record(far);
            stdf_record_MIR mir = new stdf_record_MIR();
            // Whole seconds only, since STDF stores times as a 4-byte count of seconds.
            mir.setup_t = new DateTime(2020, 5, 6, 7, 8, 9);
            mir.start_t = new DateTime(2020, 5, 6, 7, 9, 0);
            // 65535 is the largest value of a 2-byte unsigned field, so this checks the field is
            // read back unsigned.
            mir.burn_time = 65535;
            mir.lot_id = "LOT1";
            mir.tester_type = "ETS-364";
            mir.superv_id = "SUP";
            sh.write_record(mir);
            // Declared without new. The call below compiles only because head_num and site_num are
            // all of the struct's instance fields, as C# requires every field of a struct local to
            // be assigned before it is passed.
            stdf_record_PIR pir;
            pir.head_num = 1;
            pir.site_num = 3;
            sh.write_record(pir);
            stdf_record_PTR p1 = new stdf_record_PTR();
            // 100001 does not fit in 16 bits, so this checks the 4-byte test number.
            p1.test_num = 100001;
            p1.head_num = 1;
            p1.site_num = 3;
            p1.result = 1.5f;
            p1.test_txt = "vdd";
            // OPT_FLAG 0x0E sets bits 1 to 3 and leaves bits 6 and 7 clear, so the limits and
            // their scales are written and read back.
            p1.opt_flag = 0x0E;
            p1.res_scale = 3;
            p1.llim_scale = 3;
            p1.hlim_scale = 3;
            p1.low_limit = -2.5f;
            p1.hi_limit = 2.5f;
            p1.units = "V";
            sh.write_record(p1);
            stdf_record_PTR p2 = new stdf_record_PTR();
            p2.test_num = 200;
            p2.test_flag = 64;
            p2.result = -7f;
            // 0xCE also sets bits 6 and 7 (no low and no high limit), and the reader is then
            // expected to give -51 for both limit scales.
            p2.opt_flag = 0xCE;
            sh.write_record(p2);
            stdf_record_PRR prr = new stdf_record_PRR();
            prr.head_num = 1;
            prr.site_num = 3;
            prr.part_flag = 8;
            prr.num_tests = 2;
            prr.hardware_bin = 5;
            prr.software_bin = 6;
            // -32768 is the most negative 2-byte signed value, so this checks X_COORD is read back
            // signed.
            prr.x_coord = -32768;
            prr.y_coord = 12;
            prr.test_time = 250;
            prr.part_id = "17";
            sh.write_record(prr);
            // The same PRR is written again as a second record, this time with an empty part id.
            prr.part_id = "";
            sh.write_record(prr);

            // Writing left the position at the end, so the stream is rewound before reading.
            ms.Position = 0;
            stdfHelper rd = new stdfHelper(ms);
            stdf_record r = rd.get_record();
            Assert.True(r.valid);
            Assert.Equal(0, r.record_type);
            Assert.Equal(2, r.far.cpu_type);
            Assert.Equal(4, r.far.stdf_ver);
            r = rd.get_record();
            Assert.Equal("MIR", r.record_name);
            Assert.Equal(2, r.record_type);
            Assert.Equal(mir.setup_t, r.mir.setup_t);
            Assert.Equal(mir.start_t, r.mir.start_t);
            Assert.Equal(65535, r.mir.burn_time);
            Assert.Equal("LOT1", r.mir.lot_id);
            Assert.Equal("ETS-364", r.mir.tester_type);
            // node_name was never set, and it is expected back as an empty string.
            Assert.Equal("", r.mir.node_name);
            Assert.Equal("SUP", r.mir.superv_id);
            r = rd.get_record();
            Assert.Equal(15, r.record_type);
            Assert.Equal(1, r.pir.head_num);
            Assert.Equal(3, r.pir.site_num);
            r = rd.get_record();
            Assert.Equal(18, r.record_type);
            Assert.Equal(100001UL, r.ptr.test_num);
            Assert.Equal(3, r.ptr.site_num);
            Assert.Equal(1.5f, r.ptr.result);
            Assert.Equal("vdd", r.ptr.test_txt);
            Assert.Equal("", r.ptr.alarm_id);
            Assert.Equal(3, r.ptr.res_scale);
            Assert.Equal(3, r.ptr.hlim_scale);
            Assert.Equal(3, r.ptr.llim_scale);
            Assert.Equal(-2.5f, r.ptr.low_limit);
            Assert.Equal(2.5f, r.ptr.hi_limit);
            Assert.Equal("V", r.ptr.units);
            r = rd.get_record();
            Assert.Equal(18, r.record_type);
            Assert.Equal(200UL, r.ptr.test_num);
            Assert.Equal(64, r.ptr.test_flag);
            Assert.Equal(-7f, r.ptr.result);
            Assert.Equal(-51, r.ptr.hlim_scale);
            Assert.Equal(-51, r.ptr.llim_scale);
            r = rd.get_record();
            Assert.Equal(16, r.record_type);
            Assert.Equal(8, r.prr.part_flag);
            Assert.Equal(2, r.prr.num_tests);
            Assert.Equal(5, r.prr.hardware_bin);
            Assert.Equal(6, r.prr.software_bin);
            Assert.Equal(-32768, r.prr.x_coord);
            Assert.Equal(12, r.prr.y_coord);
            Assert.Equal(250UL, r.prr.test_time);
            Assert.Equal("17", r.prr.part_id);
            Assert.Equal("", r.prr.part_txt);
            r = rd.get_record();
            Assert.Equal("<not specified>", r.prr.part_id);  // an empty PART_ID, as the loader expects it
            r = rd.get_record();
            // Past the last record the reader gives an invalid record instead of throwing.
            Assert.False(r.valid);
            rd.logClose();
            rd.cleanup();
        }

        // big endian FAR (CPU_TYPE 1), then MPR and FTR built by hand
        private static byte[] handFile()
        {
            // Each record starts with a 2-byte length, then its type and subtype. After a FAR with
            // CPU_TYPE 1, lengths and numbers are big-endian, so "0, 26" reads as 26. The MPR and
            // FTR stop before their later fields, which are expected to read as defaults: empty
            // strings, count 0, scale 0, and 255 for the FTR's pattern generator number.
            return new byte[] {
                0, 2, 0, 10, 1, 4,
                // MPR: test 7, head 1, site 2, flags 0/0, 3 states, 2 results, nibbles 0x21 0x03, 1.0, -2.0, "m", "", OPT_FLAG 0x40
                0, 26, 15, 15, 0, 0, 0, 7, 1, 2, 0, 0, 0, 3, 0, 2, 0x21, 0x03,
                0x3F, 0x80, 0, 0, 0xC0, 0, 0, 0, 1, (byte)'m', 0, 0x40,
                // FTR: test 9, head 1, site 0, TEST_FLG 4, OPT_FLAG 0xFF, cycles 300, rel 0, rept 1, fail 2, x -1, y 5, vect_off -3, then ends
                0, 34, 15, 20, 0, 0, 0, 9, 1, 0, 4, 0xFF, 0, 0, 1, 44, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 2,
                0xFF, 0xFF, 0xFF, 0xFF, 0, 0, 0, 5, 0xFF, 0xFD,
                // an unknown record (type 180) and a DTR
                0, 1, 180, 10, 9, 0, 3, 50, 30, 2, (byte)'h', (byte)'i' };
        }

        [Fact]
        public void readsHandBuiltRecords()
        {
            stdfHelper rd = new stdfHelper(new MemoryStream(handFile()));
            Assert.Equal(1, rd.get_record().far.cpu_type);
            stdf_record r = rd.get_record();
            Assert.Equal(19, r.record_type);
            Assert.Equal(7UL, r.mpr.test_num);
            Assert.Equal(2, r.mpr.site_num);
            // The two state bytes give the three states 1, 2, 3: the low nibble comes first, and
            // only the low half of the last byte is used.
            Assert.Equal(new byte[] { 1, 2, 3 }, r.mpr.rtn_stat);
            Assert.Equal(new float[] { 1f, -2f }, r.mpr.rtn_rslt);
            Assert.Equal("m", r.mpr.test_txt);
            // OPT_FLAG 0x40 sets bit 6, so the low limit scale is -51. The high one stays 0, since
            // bit 7 is clear and no bytes are left.
            Assert.Equal(-51, r.mpr.llim_scale);
            Assert.Equal(0, r.mpr.hlim_scale);
            Assert.Equal("", r.mpr.units);
            r = rd.get_record();
            Assert.Equal(20, r.record_type);
            Assert.Equal(9UL, r.ftr.test_num);
            Assert.Equal(4, r.ftr.test_flag);
            Assert.Equal(300UL, r.ftr.cycle_count);
            Assert.Equal(2UL, r.ftr.num_fail);
            // The four 0xFF bytes are expected as -1 and FF FD as -3, so both fields are read as
            // signed.
            Assert.Equal(-1L, r.ftr.xfail_ad);
            Assert.Equal(5L, r.ftr.yfail_ad);
            Assert.Equal(-3, r.ftr.vect_off);
            Assert.Equal(0, r.ftr.rtn_icnt);
            Assert.Equal("", r.ftr.test_txt);
            Assert.Equal(255, r.ftr.patg_num);
            r = rd.get_record();
            Assert.True(r.valid);
            // The type 180 record comes back valid with record_type -1, and reading goes on to the
            // DTR after it.
            Assert.Equal(-1, r.record_type);
            r = rd.get_record();
            Assert.Equal(24, r.record_type);
            Assert.Equal("hi", r.dtr.text_data);
            Assert.False(rd.get_record().valid);
        }

        [Fact]
        public void writesInTheFarsByteOrder()
        {
            MemoryStream ms = new MemoryStream();
            stdfHelper sh = new stdfHelper(ms, stdfHelper.SHARE_MODE.R_SHARE);
            stdf_record_FAR far = default(stdf_record_FAR);
            // The writer is expected to switch to big-endian after a FAR with CPU_TYPE 1, and the
            // reader to follow the same FAR, so 300 and 2.5 come back unchanged.
            far.cpu_type = 1;
            far.stdf_ver = 4;
            sh.write_record(far);
            stdf_record_PTR p = new stdf_record_PTR();
            p.test_num = 300;
            p.result = 2.5f;
            sh.write_record(p);

            ms.Position = 0;
            stdfHelper rd = new stdfHelper(ms);
            Assert.Equal(1, rd.get_record().far.cpu_type);
            stdf_record r = rd.get_record();
            Assert.Equal(18, r.record_type);
            Assert.Equal(300UL, r.ptr.test_num);
            Assert.Equal(2.5f, r.ptr.result);
            Assert.False(rd.get_record().valid);
        }

        [Fact]
        public void truncatedFileEndsInvalid()
        {
            byte[] all = handFile();
            // The 20 bytes hold the 6-byte FAR, the MPR's 4-byte header and 10 of its 26 body
            // bytes, so the MPR breaks off.
            stdfHelper rd = new stdfHelper(new MemoryStream(all, 0, 20));
            Assert.True(rd.get_record().valid);
            stdf_record r = rd.get_record();
            Assert.False(r.valid);
            // Once the data has broken off, later calls keep returning invalid records.
            Assert.False(rd.get_record().valid);
        }
    }
}
