/*
 *  STDF file record structure compiled from http://www.advantest.co.jp/products/efficientEng/tool/stdf/v4_2007.pdf
 *  STS8200A STDF Data Log Utility User's Guide
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;

namespace galmeTec
{
    /// <summary>
    /// Fields of an STDF V4 Parametric Test Record, in file order; U*4 is held in UInt64 and the
    /// I*1 scaling exponents in sbyte. Optional fields from opt_flag onward are meaningful only
    /// where opt_flag's bits do not mark them invalid. Results and limits are stored in base units,
    /// and the exponents only set display: a result of 0.0025 with res_scale 3 shows as 2.5 in
    /// milli-units. Strings stay null until set.
    /// </summary>
    public class stdf_record_PTR
    {
        //TEST_NUM U*4 Test number
        public UInt64 test_num;
        // HEAD_NUM U*1 Test head number
        public Byte head_num;
        // SITE_NUM U*1 Test site number
        public Byte site_num;
        // TEST_FLG B*1 Test flags (fail, alarm, etc.) See Table 19, Table 20,TestflagorderingTable 21 and Table 22 on page 61
        public Byte test_flag;
        // PARM_FLG B*1 Parametric test flags (drift, etc.) See Table 23
        public Byte parm_flag;
        // RESULT R*4 Test Result
        public float result;
        // TEST_TXT C*n Test description text or label
        public String test_txt;
        // ALARM_ID C*n Name of alarm
        public String alarm_id;
        // OPT_FLG B*1 Optional data flag See Table 25,Dataordering Table 26 and Table 27 on page 64
        public Byte opt_flag;
        // RES_SCALTestresultscalingexponent1 I*1 See “Table 27. Optional Data Field Order” on page 64
        public sbyte res_scale;
        // LLM_SCALTestlowlimitscalingexponent1 I*1 See “Table 27. Optional Data Field Order” on page 64
        public sbyte llim_scale;
        // HLM_SCALTesthighlimitscalingexponent1 I*1 See “Table 27. Optional Data Field Order” on page 64
        public sbyte hlim_scale;
        // LO_LIMIT R*4 Test limit low limit 0, 4 See “Table 27.OptionalDataFieldOrder” on page 64
        public float low_limit;
        // HI_LIMIT R*4 Test limit high limit 0, 4 See “Table 27.OptionalDataFieldOrder”on page64
        public float hi_limit;
        // UNITS C*n Test units 0, 4 See “Table 27. Optional Data Field Order” on page 64
        public String units;
        // C_RESFMT C*n ANSI C result format string 0, 4 See “Table 27. Optional Data Field Order” on page 64
        public String c_resfmt;
        // C_LLMFMT C*n ANSI C low limit format string 0, 4 See “Table 27. Optional Data Field Order” on page 64
        public String c_llmfmt;
        // C_HLMFMT C*n ANSI C high limit format string 0, 4 See “Table 27. Optional Data Field Order” on page 64
        public String c_hlmfrm;
        // LO_SPEC R*4 Test specification low limit 0, 4 See “Table 27. Optional Data Field Order” on page 64
        public float lo_spec;
        // HI_SPEC R*4 Test specification high limit 0, 4 See “Table 27. Optional Data Field Order” on page 64
        public float hi_spec;
    };

    /// <summary>
    /// Fields of an STDF V4 Multiple-Result Parametric Record, in file order. rtn_stat and rtn_indx
    /// each hold rtn_icnt entries, and rtn_rslt holds rslt_cnt entries. Nothing here checks those
    /// lengths, and the arrays stay null until set. Optional fields follow the same opt_flag rule
    /// as stdf_record_PTR.
    /// </summary>
    public class stdf_record_MPR
    {
        // TEST_NUM U*4 Test number
        public UInt64 test_num;
        // HEAD_NUM U*1 Test head number
        public Byte head_num;
        // SITE_NUM U*1 Test site number
        public Byte site_num;
        // TEST_FLG B*1 Test flags (fail, alarm, etc.) See Table 19, Table 20, and Table 21 on page 61
        public Byte test_flag;
        // PARM_FLG B*1 Parametric test flags (drift, etc.) See Table 23
        public Byte parm_flag;

        // RTN_ICNT U*2 Count (j) of PMR indexes DPdata
        public UInt16 rtn_icnt;
        // RSLT_CNT U*2 Count (k) of returned results
        public UInt16 rslt_cnt;
        // RTN_STAT N*1 Array of j returned states
        public Byte[] rtn_stat;
        // RTN_RSLT R*4 Array of k returned results
        public float[] rtn_rslt;
        // TEST_TXT C*n Descriptive text or label
        public String test_txt;
        // ALARM_ID C*n Name of alarm
        public String alarm_id;
        // OPT_FLG B*1 Optional data flag See Table 25.
        public Byte opt_flag;
        // RES_SCAL I*1 Test results scaling exponent 1 See “Table 27. Optional Data Field Order” on page 64
        // See “Table 27. Optional Data Field Order” on page 64
        public sbyte res_scale;
        // LLM_SCAL I*1 Test Low Limit scaling exponent 1 See “Table 27. Optional Data Field Order” on page 64
        public sbyte llim_scale;
        // HLM_SCAL I*1 Test High Limit scaling exponent 1 See “Table 27. Optional Data Field Order” on page 64
        public sbyte hlim_scale;
        // LO_LIMIT R*4 Low Test limit value0, 4 See “Table 27. Optional Data Field Order” on page 64
        public float low_limit;
        // HI_LIMIT R*4 High Test limit value0, 4 See “Table 27. Optional Data Field Order” on page 64
        public float hi_limit;
        // START_IN R*4 Starting input value (condition)0, 6 See “Table 27. Optional Data Field Order” on page 64
        public float start_in;
        // INCR_IN R*4 Increment value0, 6 See “Table 27. Optional Data Field Order” on page 64
        public float incr_in;
        // RTN_INDX kxN1*2 Array of j input condition indexes
        public UInt16[] rtn_indx;
        // UNITS C*n Test units0, 6, 7 See “Table 27. Optional Data Field Order” on page 64
        public String units;
        // UNITS_IN C*n Input condition units0, 7 See “Table 27. Optional Data Field Order” on page 64
        public String units_in;
        // C_RESFMT C*n ANSI C result format string0, 7 See “Table 27. Optional Data Field Order” on page 64
        public String c_resfmt;
        // C_LLMFMT C*n ANSI C low limit format string0, 7 See “Table 27. Optional Data Field Order” on page 64
        public String c_llmfmt;
        // C_HLMFMT C*n ANSI C high limit format string 0, 7 See “Table 27. Optional Data Field Order” on page 64
        public String c_hlmfrm;
        // LO_SPEC R*4 Test specification low limit  0, 7 See “Table 27. Optional Data Field Order” on page 64
        public float lo_spec;
        // HI_SPEC R*4 Test specification high limit 0, 7 See “Table 27. Optional Data Field Order” on page 64
        public float hi_spec;
    };
}
