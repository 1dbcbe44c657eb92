using System.Xml.Serialization;

namespace Melretro.BelreTor.Common.ShowPlan {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class SetOptionsType {
        
        private bool aNSI_NULLSField;
        
        private bool aNSI_NULLSFieldSpecified;

        private bool aNSI_PADDINGField;
        
        private bool aNSI_PADDINGFieldSpecified;

        private bool aNSI_WARNINGSField;
        
        private bool aNSI_WARNINGSFieldSpecified;

        private bool aRITHABORTField;
        
        private bool aRITHABORTFieldSpecified;

        private bool cONCAT_NULL_YIELDS_NULLField;
        
        private bool cONCAT_NULL_YIELDS_NULLFieldSpecified;

        private bool nUMERIC_ROUNDABORTField;
        
        private bool nUMERIC_ROUNDABORTFieldSpecified;

        private bool qUOTED_IDENTIFIERField;
        
        private bool qUOTED_IDENTIFIERFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ANSI_NULLS {
            get {
                return this.aNSI_NULLSField;
            }
            set {
                this.aNSI_NULLSField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ANSI_NULLSSpecified {
            get {
                return this.aNSI_NULLSFieldSpecified;
            }
            set {
                this.aNSI_NULLSFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ANSI_PADDING {
            get {
                return this.aNSI_PADDINGField;
            }
            set {
                this.aNSI_PADDINGField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ANSI_PADDINGSpecified {
            get {
                return this.aNSI_PADDINGFieldSpecified;
            }
            set {
                this.aNSI_PADDINGFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ANSI_WARNINGS {
            get {
                return this.aNSI_WARNINGSField;
            }
            set {
                this.aNSI_WARNINGSField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ANSI_WARNINGSSpecified {
            get {
                return this.aNSI_WARNINGSFieldSpecified;
            }
            set {
                this.aNSI_WARNINGSFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ARITHABORT {
            get {
                return this.aRITHABORTField;
            }
            set {
                this.aRITHABORTField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ARITHABORTSpecified {
            get {
                return this.aRITHABORTFieldSpecified;
            }
            set {
                this.aRITHABORTFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CONCAT_NULL_YIELDS_NULL {
            get {
                return this.cONCAT_NULL_YIELDS_NULLField;
            }
            set {
                this.cONCAT_NULL_YIELDS_NULLField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CONCAT_NULL_YIELDS_NULLSpecified {
            get {
                return this.cONCAT_NULL_YIELDS_NULLFieldSpecified;
            }
            set {
                this.cONCAT_NULL_YIELDS_NULLFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool NUMERIC_ROUNDABORT {
            get {
                return this.nUMERIC_ROUNDABORTField;
            }
            set {
                this.nUMERIC_ROUNDABORTField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NUMERIC_ROUNDABORTSpecified {
            get {
                return this.nUMERIC_ROUNDABORTFieldSpecified;
            }
            set {
                this.nUMERIC_ROUNDABORTFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool QUOTED_IDENTIFIER {
            get {
                return this.qUOTED_IDENTIFIERField;
            }
            set {
                this.qUOTED_IDENTIFIERField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QUOTED_IDENTIFIERSpecified {
            get {
                return this.qUOTED_IDENTIFIERFieldSpecified;
            }
            set {
                this.qUOTED_IDENTIFIERFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class StmtSimpleType : BaseStmtInfoType {
        
        private QueryPlanType queryPlanField;
        
        private FunctionType[] uDFField;
        
        private FunctionType storedProcField;
        
        /// <remarks/>
        public QueryPlanType QueryPlan {
            get {
                return this.queryPlanField;
            }
            set {
                this.queryPlanField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("UDF")]
        public FunctionType[] UDF {
            get {
                return this.uDFField;
            }
            set {
                this.uDFField = value;
            }
        }
        
        /// <remarks/>
        public FunctionType StoredProc {
            get {
                return this.storedProcField;
            }
            set {
                this.storedProcField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class StmtReceiveType : BaseStmtInfoType {
        
        private ReceivePlanTypeOperation[] receivePlanField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Operation", IsNullable=false)]
        public ReceivePlanTypeOperation[] ReceivePlan {
            get {
                return this.receivePlanField;
            }
            set {
                this.receivePlanField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ReceivePlanTypeOperation {
        
        private QueryPlanType queryPlanField;
        
        private ReceivePlanTypeOperationOperationType operationTypeField;
        
        private bool operationTypeFieldSpecified;
        
        /// <remarks/>
        public QueryPlanType QueryPlan {
            get {
                return this.queryPlanField;
            }
            set {
                this.queryPlanField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReceivePlanTypeOperationOperationType OperationType {
            get {
                return this.operationTypeField;
            }
            set {
                this.operationTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OperationTypeSpecified {
            get {
                return this.operationTypeFieldSpecified;
            }
            set {
                this.operationTypeFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class StmtCursorType : BaseStmtInfoType {
        
        private CursorPlanType cursorPlanField;
        
        /// <remarks/>
        public CursorPlanType CursorPlan {
            get {
                return this.cursorPlanField;
            }
            set {
                this.cursorPlanField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class StmtCondTypeThen {
        
        private StmtBlockType statementsField;
        
        /// <remarks/>
        public StmtBlockType Statements {
            get {
                return this.statementsField;
            }
            set {
                this.statementsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class StmtCondTypeElse {
        
        private StmtBlockType statementsField;
        
        /// <remarks/>
        public StmtBlockType Statements {
            get {
                return this.statementsField;
            }
            set {
                this.statementsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class StmtUseDbType : BaseStmtInfoType {
        
        private string databaseField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Database {
            get {
                return this.databaseField;
            }
            set {
                this.databaseField = value;
            }
        }
    }
}
