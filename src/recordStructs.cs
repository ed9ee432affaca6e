/*
 * Plain value types hold decoded records from two sources: STDF binary test records and a numbered
 * text-log format, plus a summary of statistics. stdf_record and log_record each act as a tagged
 * union: the type fields choose which nested struct is filled, and the other slots keep their
 * defaults. Being structs, they copy field by field on assignment, but the arrays and strings
 * inside are still shared references. Strings and arrays are null and numbers are zero until a
 * reader sets them.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace galmeTec
{
	// struct for all variables that appear in every STDF record
	public struct stdf_record_header
	{
		/// <summary>
		/// In STDF, this counts the data bytes after the four-byte header, so it is used to skip or
		/// bound the record body.
		/// </summary>
		public ushort rec_len;

		public byte rec_type;

		public byte rec_sub;
	}

	/// <summary>
	/// Header type and subtype, copied into record_type, choose which one of the nested record
	/// fields below holds data; reading any other slot gives an all-default struct.
	/// </summary>
	public struct stdf_record
	{
		public string record_name;

		public string record_desc;

		public int record_type;

		public stdf_record_header header;

		public bool valid;

		public stdf_record_FAR far;

		public stdf_record_MIR mir;

		public stdf_record_SDR sdr;

		public stdf_record_PTR ptr;

		public stdf_record_FTR ftr;

		public stdf_record_PIR pir;

		public stdf_record_PRR prr;

		public stdf_record_TSR tsr;

		public stdf_record_PMR pmr;

		public stdf_record_PGR pgr;

		public stdf_record_PLR plr;

		public stdf_record_BPS bps;

		public stdf_record_DTR dtr;

		public stdf_record_MPR mpr;
	}

	public struct stdf_record_FAR
	{
		public byte cpu_type;

		public byte stdf_ver;
	}

	public struct stdf_record_PIR
	{
		public byte head_num;

		public byte site_num;
	}

	public struct stdf_record_PRR
	{
		public byte head_num;

		public byte site_num;

		public byte part_flag;

		/// <summary>
		/// Unsigned 16-bit, so counts above 65535 cannot be stored here.
		/// </summary>
		public ushort num_tests;

		public ushort hardware_bin;

		public ushort software_bin;

		public short x_coord;

		public short y_coord;

		public ulong test_time;

		public string part_id;

		public string part_txt;

		public byte[] part_fix;
	}

	public struct stdf_record_PMR
	{
		public ushort pmr_index;

		public ushort chan_type;

		public string chan_name;

		public string phy_name;

		public string log_name;

		public byte head_num;

		public byte site_num;
	}

	public struct stdf_record_PGR
	{
		public ushort grp_index;

		public string grp_name;

		public ushort index_count;

		/// <summary>
		/// Nothing here ties index_count to pmr_index.Length, so code that fills this struct must
		/// set both to match.
		/// </summary>
		public ushort[] pmr_index;
	}

	public struct stdf_record_PLR
	{
		/// <summary>
		/// The seven arrays below run in parallel: element i of each describes the same group, so
		/// each should hold grp_count entries.
		/// </summary>
		public ushort grp_count;

		public ushort[] grp_index;

		public ushort[] grp_mode;

		public byte[] grp_radx;

		public string[] pgm_char;

		public string[] rtn_char;

		public string[] pgm_chal;

		public string[] rtn_chal;
	}

	public struct stdf_record_BPS
	{
		public string seq_name;
	}

	public struct stdf_record_SDR
	{
		public byte head_num;

		public byte site_group;

		/// <summary>
		/// Gives the number of entries expected in site_num; the two are set separately.
		/// </summary>
		public byte site_count;

		public byte[] site_num;

		public string hand_type;

		public string hand_id;

		public string card_type;

		public string card_id;

		public string load_type;

		public string load_id;

		public string dib_type;

		public string dib_id;

		public string cable_type;

		public string cable_id;

		public string cont_typ;

		public string cont_id;

		public string laser_typ;

		public string laser_id;

		public string extr_type;

		public string extr_id;
	}

	public struct stdf_record_DTR
	{
		public string text_data;
	}

	public struct stdf_record_TSR
	{
		public byte head_num;

		public byte site_num;

		public byte test_type;

		public uint test_num;

		public uint exec_count;

		public uint fail_count;

		public uint alarm_count;

		public string test_name;

		public string seq_name;

		public string test_label;

		/// <summary>
		/// In STDF, bits of this flag mark which of the float fields below are invalid, so check it
		/// before trusting test_time through test_sqrs.
		/// </summary>
		public byte opt_flag;

		public float test_time;

		public float test_min;

		public float test_max;

		public float test_sums;

		public float test_sqrs;
	}

	/// <summary>
	/// The log-side tagged union: record_type and record_subtype pick which lr field is filled, and
	/// each nested struct also stores its own recordType copy.
	/// </summary>
	public struct log_record
	{
		public string record_name;

		public int record_type;

		public int record_subtype;

		public bool valid;

		public log_record_120 lr120;

		public log_record_125 lr125;

		public log_record_140 lr140;

		public log_record_145 lr145;

		public log_record_10 lr10;

		public log_record_100 lr100;

		public log_record_130 lr130;
	}

	public struct log_record_120
	{
		/// <summary>
		/// Duplicates the outer record_type, so both must be set for the two to agree.
		/// </summary>
		public int recordType;

		public int head_num;

		public string tester_type;

		public int max_site;

		public int field_width;

		public string lot_id;

		public string sublot_id;

		public string operator_id;

		public string station_id;

		public string util_rev;

		public string file_format_rev;
	}

	public struct log_record_125
	{
		public int recordType;

		public char data_type;

		public string pc_zone;

		public string pc_step;

		public string handler_num;

		public string dut_board_id;
	}

	public struct log_record_140
	{
		public int recordType;

		public int dataFileType;

		public string dataFileName;

		public string product;

		public string revision;

		public string orig_date;

		public string mod_date;
	}

	public struct log_record_145
	{
		public int recordType;

		public string userText;
	}

	public struct log_record_10
	{
		public int recordType;

		public string test_number;

		public int format;

		public float ulim;

		public float llim;

		public string units;

		public string test_name;
	}

	public struct log_record_100
	{
		public int recordType;

		public string test_number;

		public string alarm;

		public string result;

		/// <summary>
		/// Double, unlike the float limits in log_record_10, so a comparison with ulim or llim
		/// mixes precisions.
		/// </summary>
		public double data;
	}

	public struct log_record_130
	{
		public int recordType;

		public int test_site;

		public string timestamp;

		public int sn;

		public string result;

		public int x_coord;

		public int y_coord;

		public int soft_bin;

		public int hard_bin;
	}

	/// <summary>
	/// All fields are double, count included, so statistics can be combined without integer casts.
	/// </summary>
	public struct stats_struct
	{
		public double min;

		public double max;

		public double count;

		public double mean;

		public double stdev;

		public double cpk;

		public double range;
	}
}
