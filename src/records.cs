/*
 * Defines two data holders for test records whose code only stores values: the first has numeric
 * fields, index and status arrays, and text fields, and the second has timestamps, byte codes and
 * identifying strings. Callers fill the public fields directly, so any string or array stays null,
 * and any number stays zero, until it is assigned. Only the second type has behaviour: it can be
 * built from another instance, or overwritten by one, field by field.
 */
using System;

namespace galmeTec
{
    /// <summary>
    /// This type has no constructor and every member is a public field, so a new instance has null
    /// arrays and strings. Code reading rtn_indx, rtn_stat, pgn_indx, pgn_stat, fail_pin or
    /// spin_map must expect null. Nothing here checks rtn_icnt or pgm_icnt against the lengths of
    /// the arrays beside them.
    /// </summary>
    public class stdf_record_FTR
    {
        public UInt64 test_num;
        public Byte head_num;
        public Byte site_num;
        public Byte test_flag;
        public Byte opt_flag;
        public UInt64 cycle_count;
        public UInt64 rel_vadr;
        public UInt64 rept_cnt;
        public UInt64 num_fail;
        /// <summary>
        /// These two fields are signed 64-bit, so unlike the unsigned fields above they can hold
        /// negative values.
        /// </summary>
        public Int64 xfail_ad;
        public Int64 yfail_ad;
        /// <summary>
        /// This field is signed 16-bit, so it ranges from -32768 to 32767. Storing a value outside
        /// that range needs an explicit cast, which wraps it, for example 40000 becomes -25536.
        /// </summary>
        public Int16 vect_off;
        public UInt16 rtn_icnt;
        public UInt16 pgm_icnt;
        public UInt16[] rtn_indx;
        public Byte[] rtn_stat;
        public UInt16[] pgn_indx;
        public Byte[] pgn_stat;
        public Byte[] fail_pin;
        public string vect_name;
        public string time_set;
        public string op_code;
        public string test_txt;
        public string alarm_id;
        public string prog_txt;
        public string rslt_txt;
        public Byte patg_num;
        public Byte[] spin_map;
    }

    /// <summary>
    /// Both DateTime fields are value types and default to DateTime.MinValue rather than null until
    /// they are set.
    /// </summary>
    public class stdf_record_MIR
    {
        public DateTime setup_t;
        public DateTime start_t;
        public Byte stat_num;
        public Byte mode_code;
        public Byte retest_code;
        public Byte prot_code;
        public UInt16 burn_time;
        public Byte cmod_code;
        public string lot_id;
        public string part_type;
        public string node_name;
        public string tester_type;
        public string job_name;
        public string job_rev;
        public string sublot_id;
        public string operator_name;
        public string exec_type;
        public string exec_ver;
        public string test_code;
        public string test_temp;
        public string user_txt;
        public string aux_file;
        public string pkg_type;
        public string family_id;
        public string date_code;
        public string facil_id;
        public string floor_id;
        public string proc_id;
        public string oper_freq;
        public string spec_name;
        public string spec_ver;
        public string flow_id;
        public string setup_id;
        public string design_rev;
        public string eng_lot_id;
        public string rom_code_id;
        public string tester_sn;
        public string superv_id;

        /// <summary>
        /// This constructor leaves every field at its default: null strings, zero byte and UInt16
        /// codes, and DateTime.MinValue times. Callers then set fields one by one or call copy.
        /// </summary>
        public stdf_record_MIR()
        {
        }

        /// <summary>
        /// This constructor copies each of the 38 fields from rec_copy, and a null argument throws
        /// NullReferenceException at the first read. Strings are shared by reference, but .NET
        /// strings are immutable, so reassigning a field on either record later leaves the other
        /// record unchanged. A field added to the class must also be added here and in copy, or the
        /// duplicate keeps its default for that field.
        /// </summary>
        public stdf_record_MIR(stdf_record_MIR rec_copy)
        {
            this.aux_file = rec_copy.aux_file;
            this.burn_time = rec_copy.burn_time;
            this.cmod_code = rec_copy.cmod_code;
            this.date_code = rec_copy.date_code;
            this.design_rev = rec_copy.design_rev;
            this.eng_lot_id = rec_copy.eng_lot_id;
            this.exec_type = rec_copy.exec_type;
            this.exec_ver = rec_copy.exec_ver;
            this.facil_id = rec_copy.facil_id;
            this.family_id = rec_copy.family_id;
            this.floor_id = rec_copy.floor_id;
            this.flow_id = rec_copy.flow_id;
            this.job_name = rec_copy.job_name;
            this.job_rev = rec_copy.job_rev;
            this.lot_id = rec_copy.lot_id;
            this.mode_code = rec_copy.mode_code;
            this.node_name = rec_copy.node_name;
            this.oper_freq = rec_copy.oper_freq;
            this.operator_name = rec_copy.operator_name;
            this.part_type = rec_copy.part_type;
            this.pkg_type = rec_copy.pkg_type;
            this.proc_id = rec_copy.proc_id;
            this.prot_code = rec_copy.prot_code;
            this.retest_code = rec_copy.retest_code;
            this.rom_code_id = rec_copy.rom_code_id;
            this.setup_id = rec_copy.setup_id;
            this.setup_t = rec_copy.setup_t;
            this.spec_name = rec_copy.spec_name;
            this.spec_ver = rec_copy.spec_ver;
            this.start_t = rec_copy.start_t;
            this.stat_num = rec_copy.stat_num;
            this.sublot_id = rec_copy.sublot_id;
            this.superv_id = rec_copy.superv_id;
            this.test_code = rec_copy.test_code;
            this.test_temp = rec_copy.test_temp;
            this.tester_sn = rec_copy.tester_sn;
            this.tester_type = rec_copy.tester_type;
            this.user_txt = rec_copy.user_txt;
        }

        /// <summary>
        /// This method overwrites this record in place with the values from rec_copy, using the
        /// same field list as the copy constructor. Existing references to this object therefore
        /// see the new values. Passing the record itself changes nothing, because each field is
        /// assigned to itself.
        /// </summary>
        public void copy(stdf_record_MIR rec_copy)
        {
            this.aux_file = rec_copy.aux_file;
            this.burn_time = rec_copy.burn_time;
            this.cmod_code = rec_copy.cmod_code;
            this.date_code = rec_copy.date_code;
            this.design_rev = rec_copy.design_rev;
            this.eng_lot_id = rec_copy.eng_lot_id;
            this.exec_type = rec_copy.exec_type;
            this.exec_ver = rec_copy.exec_ver;
            this.facil_id = rec_copy.facil_id;
            this.family_id = rec_copy.family_id;
            this.floor_id = rec_copy.floor_id;
            this.flow_id = rec_copy.flow_id;
            this.job_name = rec_copy.job_name;
            this.job_rev = rec_copy.job_rev;
            this.lot_id = rec_copy.lot_id;
            this.mode_code = rec_copy.mode_code;
            this.node_name = rec_copy.node_name;
            this.oper_freq = rec_copy.oper_freq;
            this.operator_name = rec_copy.operator_name;
            this.part_type = rec_copy.part_type;
            this.pkg_type = rec_copy.pkg_type;
            this.proc_id = rec_copy.proc_id;
            this.prot_code = rec_copy.prot_code;
            this.retest_code = rec_copy.retest_code;
            this.rom_code_id = rec_copy.rom_code_id;
            this.setup_id = rec_copy.setup_id;
            this.setup_t = rec_copy.setup_t;
            this.spec_name = rec_copy.spec_name;
            this.spec_ver = rec_copy.spec_ver;
            this.start_t = rec_copy.start_t;
            this.stat_num = rec_copy.stat_num;
            this.sublot_id = rec_copy.sublot_id;
            this.superv_id = rec_copy.superv_id;
            this.test_code = rec_copy.test_code;
            this.test_temp = rec_copy.test_temp;
            this.tester_sn = rec_copy.tester_sn;
            this.tester_type = rec_copy.tester_type;
            this.user_txt = rec_copy.user_txt;
        }
    }

}
