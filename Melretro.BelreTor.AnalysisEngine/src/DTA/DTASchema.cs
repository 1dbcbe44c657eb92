using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Melretro.BelreTor.AnalysisEngine.DTA
{
    // The rest of the tuning advisor input schema that PrescriptiveAnalyzer.cs refers to and DTAHelper writes.

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    [XmlRootAttribute(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta", IsNullable = false)]
    public class DTAXML
    {

        private DTAInputType dTAInputField;

        /// <remarks/>
        public DTAInputType DTAInput
        {
            get
            {
                return this.dTAInputField;
            }
            set
            {
                this.dTAInputField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    public class DTAInputType
    {

        private DTAInputTypeServer serverField;

        private WorkloadType workloadField;

        private TuningOptionsType tuningOptionsField;

        /// <remarks/>
        public DTAInputTypeServer Server
        {
            get
            {
                return this.serverField;
            }
            set
            {
                this.serverField = value;
            }
        }

        /// <remarks/>
        public WorkloadType Workload
        {
            get
            {
                return this.workloadField;
            }
            set
            {
                this.workloadField = value;
            }
        }

        /// <remarks/>
        public TuningOptionsType TuningOptions
        {
            get
            {
                return this.tuningOptionsField;
            }
            set
            {
                this.tuningOptionsField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    public class DTAInputTypeServer
    {

        private string nameField;

        private DTAInputTypeServerDatabase[] databaseField;

        /// <remarks/>
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute("Database")]
        public DTAInputTypeServerDatabase[] Database
        {
            get
            {
                return this.databaseField;
            }
            set
            {
                this.databaseField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    public class DTAInputTypeServerDatabase
    {

        private string nameField;

        /// <remarks/>
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    public class DatabaseDetailsType
    {
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    public class TuningOptionsTypeReport
    {
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta", IncludeInSchema = false)]
    public enum ItemsChoiceType3
    {

        /// <remarks/>
        DropOnlyMode,

        /// <remarks/>
        EvaluateConfiguration,

        /// <remarks/>
        FeatureSet,

        /// <remarks/>
        KeepExisting,

        /// <remarks/>
        Partitioning,
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    public enum TuningOptionsTypeFeatureSet
    {

        /// <remarks/>
        IDX_IV,
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    public enum TuningOptionsTypePartitioning
    {

        /// <remarks/>
        NONE,
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    public enum TuningOptionsTypeKeepExisting
    {

        /// <remarks/>
        NONE,
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    public enum TuningOptionsTypeOnlineIndexOperation
    {

        /// <remarks/>
        OFF,
    }
}
