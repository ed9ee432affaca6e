/// 
/// 
/// This is the logData class which encapsulates data pertinent to a datalog (probe or final test).
/// There is typically one logData instance per datalog.
/// 
#region Using Directives
using System;
using System.Collections.Generic;
using System.Windows.Media;
#endregion
namespace galmeTec
{
    /// <summary>
    /// Holds the metadata and parsed contents of one datalog in logData, along with three small
    /// types that order themselves for sorting. A logData is filled through its public properties
    /// and record fields. Its header, part and log-header lists are created empty on first read, so
    /// callers add to them in place. The copy constructor builds new header and part entries but
    /// assigns everything else straight across. logData sorts by file name in descending order,
    /// while twoPointData, cellData and pairData sort ascending by dev, index and key.
    /// </summary>
    public class logData : IComparable 
    {
        /// <summary>
        /// These backing lists stay null until their property getter is first read, and nothing
        /// else assigns them.
        /// </summary>
        private List<string> _logHeaders;
        private List<headerData> _Headers;
        private List<partData> _Pdata;

        
        public string logFileName { get; set; }
        public string logFilePath { get; set; }
        public int max_sites { get; set; }
        public int id { get; set; }
        public string lotID { get; set; }
        public string subLotID { get; set; }
        public string setupTime { get; set; }
        public string startTime { get; set; }
        public string family_id { get; set; }
        public string spec_ver { get; set; }
        public string partType { get; set; }
        public string userName { get; set; }
        public string testName { get; set; }
        public string date { get; set; }
        public string testRevision { get; set; }
        public string testOriginationDate { get; set; }
        public string testModificationDate { get; set; }
        public string testPlatform { get; set; }
        public string testStation { get; set; }
        public string utilName { get; set; }
        public string utilVersion { get; set; }
        public string fileFormatRevision { get; set; }
        public int index { get; set; }
        public string operatorName { get; set; }
        public string limitFileName { get; set; }
        public string limitFileDate { get; set; }
        public string vecFileName { get; set; }
        public string vecFileDate { get; set; }
        public int fileFormat { get; set; }
        /// <summary>
        /// The default constructor gives a new empty list, but the copy constructor points at the
        /// source's list, so adding a site to either object shows in both.
        /// </summary>
        public List<int> sites { get; set; }
        public Brush seriesColor { get; set; }
        public int limitSel { get; set; }
        /// <summary>
        /// Starts with new MIR and FAR record objects and no sites. rec140 and rec145 come from
        /// their field initializers, and the three data lists appear lazily.
        /// </summary>
        public logData()
        {
            this.mir_rec = new stdf_record_MIR();
            this.far_rec = new stdf_record_FAR();
            sites = new List<int>();
            
        }

        /// <summary>
        /// ld must not be null. Properties and record fields are assigned directly, so the lists in
        /// rec140, rec145 and sites are shared with ld, while every header and part entry is
        /// rebuilt through its own copy constructor.
        /// </summary>
        public logData(logData ld)
        {
            this.userName = ld.userName;
            this.date = ld.date;
            this.family_id = ld.family_id;
            this.far_rec = ld.far_rec;
            this.fileFormat = ld.fileFormat;
            this.fileFormatRevision = ld.fileFormatRevision;
            this.index = ld.index;
            this.limitFileDate = ld.limitFileDate;
            this.limitFileName = ld.limitFileName;
            this.logFileName = ld.logFileName;
            this.id = ld.id;
            this.logFilePath = ld.logFilePath;
            this.lotID = ld.lotID;
            this.max_sites = ld.max_sites;
            this.operatorName = ld.operatorName;
            this.partType = ld.partType;
            this.mir_rec = ld.mir_rec;
            this.rec120 = ld.rec120;
            this.rec125 = ld.rec125;
            this.rec140 = ld.rec140;
            this.rec145 = ld.rec145;
            this.seriesColor = ld.seriesColor;
            this.setupTime = ld.setupTime;
            this.sites = ld.sites;
            this.spec_ver = ld.spec_ver;
            this.startTime = ld.startTime;
            this.subLotID = ld.subLotID;
            this.testName = ld.testName;
            this.testPlatform = ld.testPlatform;
            this.testStation = ld.testStation;
            this.utilName = ld.utilName;
            this.utilVersion = ld.utilVersion;
            this.vecFileDate = ld.vecFileDate;
            this.vecFileName = ld.vecFileName;
            // Reading this.headers creates its list on first access, so the Add below never meets
            // a null list even though nothing set _Headers.
            foreach (headerData hdr in ld.headers)
            {
                headerData hd = new headerData(hdr);
                this.headers.Add(hd);
            }
            foreach (partData pdata in ld.pdata)
            {
                partData pd = new partData(pdata);
                this.pdata.Add(pd);

            }
        }

        /// <summary>
        /// Has no setter, so callers change the contents of the live list, never the list itself.
        /// </summary>
        public List<string> logHeaders
        {
            get
            {
                if (_logHeaders == null)
                    _logHeaders = new List<string>();
                return _logHeaders;
            }
        }
        

        public List<headerData> headers
        {
            get
            {
                if (_Headers == null)
                    _Headers = new List<headerData>();
                return _Headers;
            }
        }

        public List<partData> pdata
        {
            get
            {
                if (_Pdata == null)
                    _Pdata = new List<partData>();
                return _Pdata;
            }
        }

        /// <summary>
        /// Returns the same list object as headers, not a copy.
        /// </summary>
        public List<headerData> getHeaders()
        {
            return this.headers;
        }

        public log_record_120 rec120;
        public log_record_125 rec125;
        /// <summary>
        /// These lists are created for a default-built object; the copy constructor replaces them
        /// with the source's lists.
        /// </summary>
        public List<log_record_140> rec140 = new List<log_record_140>();
        public List<log_record_145> rec145 = new List<log_record_145>();
        public stdf_record_FAR far_rec;
        public stdf_record_MIR mir_rec;


        //implement interface that enables method "sort()".
        int IComparable.CompareTo(object obj)
        {
            // A null obj makes cj null, so the next line throws NullReferenceException; an object
            // of another type throws InvalidCastException.
            logData cj = (logData)obj;
            // Compares the other name against this one, which reverses the usual order. With this
            // as "a.log" and the other as "b.log", the result is positive, so a.log sorts after
            // b.log.
            return cj.logFileName.CompareTo(logFileName);
        }



    } //end of logData class

    public class twoPointData : IComparable
    {
        public int dev { get; set; }
        public float x { get; set; }
        public float y { get; set; }
        public float delta { get; set; }

        //implement interface that enables method "sort()".
        int IComparable.CompareTo(object obj)
        {
            int rtn = 0;
            twoPointData tp = (twoPointData)obj;
            // Equal dev values return 0; otherwise, dev 3 against dev 5 gives a negative result,
            // so the lower dev sorts first.
            if (tp.dev  == this.dev)
            {
                rtn = 0;
            }
            else { rtn = this.dev.CompareTo(tp.dev); }
            return rtn;
        }

    } //end of twoPointData class

    public class cellData : IComparable
    {
        public uint index { get; set; }
        public double value { get; set; }
        public string result { get; set; }

        //implement interface that enables method "sort()".
        int IComparable.CompareTo(object obj)
        {
            int rtn = 0;
            cellData tp = (cellData)obj;
            // Equal indexes return 0, and List.Sort is unstable, so their relative order is not
            // kept.
            if (tp.index == this.index)
            {
                rtn = 0;
            }
            else { rtn = this.index.CompareTo(tp.index); }
            return rtn;
        }

    } //end of cellData class

    public class pairData : IComparable
    {
        public double key { get; set; }
        public int count { get; set; }

        //implement interface that enables method "sort()".
        int IComparable.CompareTo(object obj)
        {
            int rtn = 0;
            pairData tp = (pairData)obj;
            // NaN keys fail this equality test, but double.CompareTo treats NaN as equal to NaN
            // and below every number, so NaN keys sort first.
            if (tp.key == this.key)
            {
                rtn = 0;
            }
            else { rtn = this.key.CompareTo(tp.key); }
            return rtn;
        }

    } //end of pairData class
}
