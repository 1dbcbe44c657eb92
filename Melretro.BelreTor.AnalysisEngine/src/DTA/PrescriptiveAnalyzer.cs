using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Melretro.BelreTor.AnalysisEngine.DTA
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    public class TuningOptionsTypeTuningLogTable
    {

        private DatabaseDetailsType databaseField;

        /// <remarks/>
        public DatabaseDetailsType Database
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
    public class WorkloadTypeEventString
    {

        private float weightField;

        private bool weightFieldSpecified;

        private string valueField;

        /// <remarks/>
        [XmlAttributeAttribute()]
        public float Weight
        {
            get
            {
                return this.weightField;
            }
            set
            {
                this.weightField = value;
            }
        }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool WeightSpecified
        {
            get
            {
                return this.weightFieldSpecified;
            }
            set
            {
                this.weightFieldSpecified = value;
            }
        }

        /// <remarks/>
        [XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [DebuggerStepThroughAttribute]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    public class ServerDetailsType
    {

        private string nameField;

        private DatabaseDetailsType[] databaseField;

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
        public DatabaseDetailsType[] Database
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
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    [DebuggerStepThroughAttribute]
    [DesignerCategoryAttribute("code")]
    public class TuningOptionsType
    {

        private TuningOptionsTypeReport[] reportSetField;

        private TuningOptionsTypeTuningLogTable tuningLogTableField;

        private uint numberOfEventsField;

        private bool numberOfEventsFieldSpecified;

        private uint tuningTimeInMinField;

        private bool tuningTimeInMinFieldSpecified;

        private uint storageBoundInMBField;

        private bool storageBoundInMBFieldSpecified;

        private uint maxKeyColumnsInIndexField;

        private bool maxKeyColumnsInIndexFieldSpecified;

        private uint maxColumnsInIndexField;

        private bool maxColumnsInIndexFieldSpecified;

        private int minPercentageImprovementField;

        private bool minPercentageImprovementFieldSpecified;

        private string testServerField;

        private object[] itemsField;

        private ItemsChoiceType3[] itemsElementNameField;

        private TuningOptionsTypeOnlineIndexOperation onlineIndexOperationField;

        private bool onlineIndexOperationFieldSpecified;

        private string databaseToConnectField;

        private object ignoreConstantsInWorkloadField;

        private object recommendFilteredIndexesField;

        private object retainShellDBField;

        /// <remarks/>
        [XmlArrayItemAttribute("Report", IsNullable = false)]
        public TuningOptionsTypeReport[] ReportSet
        {
            get
            {
                return this.reportSetField;
            }
            set
            {
                this.reportSetField = value;
            }
        }

        /// <remarks/>
        public TuningOptionsTypeTuningLogTable TuningLogTable
        {
            get
            {
                return this.tuningLogTableField;
            }
            set
            {
                this.tuningLogTableField = value;
            }
        }

        /// <remarks/>
        public uint NumberOfEvents
        {
            get
            {
                return this.numberOfEventsField;
            }
            set
            {
                this.numberOfEventsField = value;
            }
        }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool NumberOfEventsSpecified
        {
            get
            {
                return this.numberOfEventsFieldSpecified;
            }
            set
            {
                this.numberOfEventsFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint TuningTimeInMin
        {
            get
            {
                return this.tuningTimeInMinField;
            }
            set
            {
                this.tuningTimeInMinField = value;
            }
        }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool TuningTimeInMinSpecified
        {
            get
            {
                return this.tuningTimeInMinFieldSpecified;
            }
            set
            {
                this.tuningTimeInMinFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint StorageBoundInMB
        {
            get
            {
                return this.storageBoundInMBField;
            }
            set
            {
                this.storageBoundInMBField = value;
            }
        }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool StorageBoundInMBSpecified
        {
            get
            {
                return this.storageBoundInMBFieldSpecified;
            }
            set
            {
                this.storageBoundInMBFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint MaxKeyColumnsInIndex
        {
            get
            {
                return this.maxKeyColumnsInIndexField;
            }
            set
            {
                this.maxKeyColumnsInIndexField = value;
            }
        }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool MaxKeyColumnsInIndexSpecified
        {
            get
            {
                return this.maxKeyColumnsInIndexFieldSpecified;
            }
            set
            {
                this.maxKeyColumnsInIndexFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint MaxColumnsInIndex
        {
            get
            {
                return this.maxColumnsInIndexField;
            }
            set
            {
                this.maxColumnsInIndexField = value;
            }
        }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool MaxColumnsInIndexSpecified
        {
            get
            {
                return this.maxColumnsInIndexFieldSpecified;
            }
            set
            {
                this.maxColumnsInIndexFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int MinPercentageImprovement
        {
            get
            {
                return this.minPercentageImprovementField;
            }
            set
            {
                this.minPercentageImprovementField = value;
            }
        }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool MinPercentageImprovementSpecified
        {
            get
            {
                return this.minPercentageImprovementFieldSpecified;
            }
            set
            {
                this.minPercentageImprovementFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string TestServer
        {
            get
            {
                return this.testServerField;
            }
            set
            {
                this.testServerField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute("Partitioning", typeof(TuningOptionsTypePartitioning))]
        [XmlElementAttribute("FeatureSet", typeof(TuningOptionsTypeFeatureSet))]
        [XmlChoiceIdentifierAttribute("ItemsElementName")]
        [XmlElementAttribute("KeepExisting", typeof(TuningOptionsTypeKeepExisting))]
        [XmlElementAttribute("DropOnlyMode", typeof(object))]
        [XmlElementAttribute("EvaluateConfiguration", typeof(object))]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        /// <remarks/>
        [XmlElementAttribute("ItemsElementName")]
        [XmlIgnoreAttribute()]
        public ItemsChoiceType3[] ItemsElementName
        {
            get
            {
                return this.itemsElementNameField;
            }
            set
            {
                this.itemsElementNameField = value;
            }
        }

        /// <remarks/>
        public TuningOptionsTypeOnlineIndexOperation OnlineIndexOperation
        {
            get
            {
                return this.onlineIndexOperationField;
            }
            set
            {
                this.onlineIndexOperationField = value;
            }
        }

        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool OnlineIndexOperationSpecified
        {
            get
            {
                return this.onlineIndexOperationFieldSpecified;
            }
            set
            {
                this.onlineIndexOperationFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string DatabaseToConnect
        {
            get
            {
                return this.databaseToConnectField;
            }
            set
            {
                this.databaseToConnectField = value;
            }
        }

        /// <remarks/>
        public object IgnoreConstantsInWorkload
        {
            get
            {
                return this.ignoreConstantsInWorkloadField;
            }
            set
            {
                this.ignoreConstantsInWorkloadField = value;
            }
        }

        /// <remarks/>
        public object RecommendFilteredIndexes
        {
            get
            {
                return this.recommendFilteredIndexesField;
            }
            set
            {
                this.recommendFilteredIndexesField = value;
            }
        }

        /// <remarks/>
        public object RetainShellDB
        {
            get
            {
                return this.retainShellDBField;
            }
            set
            {
                this.retainShellDBField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute]
    [XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/dta")]
    [DebuggerStepThroughAttribute]
    [DesignerCategoryAttribute("code")]
    public class WorkloadType
    {

        private object[] itemsField;

        /// <remarks/>
        [XmlElementAttribute("EventString", typeof(WorkloadTypeEventString))]
        [XmlElementAttribute("Database", typeof(DatabaseDetailsType))]
        [XmlElementAttribute("File", typeof(string))]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }
    }
}
