/*
 * Maps SQL Server showplan XML to objects that XmlSerializer reads. A plan runs from ShowPlanXML's
 * batches of statement blocks, through a QueryPlan such as the one in a StmtCond's Condition, to a
 * tree of RelOpType nodes. Each node's Item is one operator element, and its class holds the child
 * RelOp or RelOp array and the ScalarExpressionType predicates. Scalar expressions nest the same
 * way as ScalarType nodes, whose Item is one of ten element classes, and a Subquery leads back
 * into a RelOp tree. ItemChoiceType records which element filled a RelOp's Item, and
 * PhysicalOpType holds its PhysicalOp attribute.
 */
using System.Xml.Serialization;

namespace Melretro.BelreTor.Common.ShowPlan
{
    // Schema types of the showplan XML that ShowPlanXmlType.cs and the plan walkers refer to, with the
    // members they read. XmlSerializer passes over every element and attribute not named here.

    /// <remarks/>
    [System.Serializable]
    [XmlType(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    [XmlRoot(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan", IsNullable=false)]
    public class ShowPlanXML {
        /// <remarks/>
        [XmlArrayItem("Batch", IsNullable=false)]
        [XmlArrayItem("Statements", IsNullable=false, NestingLevel=1)]
        public StmtBlockType[][] BatchSequence { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class StmtBlockType {
        /// <remarks/>
        [XmlElement("StmtCond", typeof(StmtCondType))]
        [XmlElement("StmtCursor", typeof(StmtCursorType))]
        [XmlElement("StmtReceive", typeof(StmtReceiveType))]
        [XmlElement("StmtSimple", typeof(StmtSimpleType))]
        [XmlElement("StmtUseDb", typeof(StmtUseDbType))]
        public BaseStmtInfoType[] Items { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class BaseStmtInfoType {
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class StmtCondType : BaseStmtInfoType {
        /// <remarks/>
        public StmtCondTypeCondition Condition { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class StmtCondTypeCondition {
        /// <remarks/>
        public QueryPlanType QueryPlan { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class CursorPlanType {
        /// <remarks/>
        [XmlElement("Operation")]
        public CursorPlanTypeOperation[] Operation { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class CursorPlanTypeOperation {
        /// <remarks/>
        public QueryPlanType QueryPlan { get; set; }
    }

    /// <summary>
    /// A stored procedure or user-defined function called by a statement, with the statements it runs.
    /// </summary>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class FunctionType {
        /// <remarks/>
        public StmtBlockType Statements { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string ProcName { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class QueryPlanType {
        /// <remarks/>
        public RelOpType RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class MissingIndexGroupType {
    }

    /// <summary>
    /// One operator of a plan; Item holds the operator's own element, and through it the operators below.
    /// </summary>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class RelOpType {
        /// <remarks/>
        [XmlElement("Assert", typeof(FilterType))]
        [XmlElement("ComputeScalar", typeof(ComputeScalarType))]
        [XmlElement("Concat", typeof(ConcatType))]
        [XmlElement("Filter", typeof(FilterType))]
        [XmlElement("Hash", typeof(HashType))]
        [XmlElement("IndexScan", typeof(IndexScanType))]
        [XmlElement("Merge", typeof(MergeType))]
        [XmlElement("NestedLoops", typeof(NestedLoopsType))]
        [XmlElement("Parallelism", typeof(ParallelismType))]
        [XmlElement("RowCountSpool", typeof(SpoolType))]
        [XmlElement("Segment", typeof(SegmentType))]
        [XmlElement("SequenceProject", typeof(ComputeScalarType))]
        [XmlElement("Sort", typeof(SortType))]
        [XmlElement("Spool", typeof(SpoolType))]
        [XmlElement("StreamAggregate", typeof(StreamAggregateType))]
        [XmlElement("TableScan", typeof(TableScanType))]
        [XmlElement("Top", typeof(TopType))]
        [XmlElement("Update", typeof(UpdateType))]
        [XmlChoiceIdentifier("ItemElementName")]
        public RelOpBaseType Item { get; set; }

        /// <remarks/>
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public PhysicalOpType PhysicalOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan", IncludeInSchema=false)]
    public enum ItemChoiceType {
        /// <summary>
        /// XmlChoiceIdentifier on RelOpType.Item makes XmlSerializer set ItemElementName to the
        /// member named like the element it read, and take the element name from that member when
        /// writing. Each member name must equal one XmlElement name on Item. The choice is what
        /// tells apart elements that share a class: Assert and Filter both give FilterType, and
        /// ComputeScalar and SequenceProject both give ComputeScalarType, so the class of Item
        /// alone does not say which element it was.
        /// </summary>
        Assert, ComputeScalar, Concat, Filter, Hash, IndexScan, Merge, NestedLoops, Parallelism, RowCountSpool,
        /// <summary>
        /// RowCountSpool and Spool also share SpoolType, so only ItemElementName tells them apart.
        /// An XmlElement added to RelOpType.Item needs a member here with exactly its name, or
        /// XmlSerializer refuses the type when the serializer is built. When a RelOpType made in
        /// code is serialized, ItemElementName has to be set as well: left at its default, Assert,
        /// it names an element declared for FilterType, which fits no other Item class.
        /// </summary>
        Segment, SequenceProject, Sort, Spool, StreamAggregate, TableScan, Top, Update,
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum PhysicalOpType {
        /// <summary>
        /// XmlEnum gives the exact attribute text, spaces and case included, that XmlSerializer
        /// matches for a member, so PhysicalOp="Adaptive Join" reads as AdaptiveJoin. As the first
        /// member it is also value zero, the default. A RelOpType whose PhysicalOp attribute is
        /// absent, or one made in code, therefore holds AdaptiveJoin, and nothing here tells that
        /// apart from a real adaptive join.
        /// </summary>
        [XmlEnum("Adaptive Join")] AdaptiveJoin,
        /// <summary>
        /// A member without XmlEnum is matched by its own identifier, so the attribute text has to
        /// be exactly Apply.
        /// </summary>
        Apply,
        /// <summary>
        /// PhysicalOp comes from the RelOp element's attribute and ItemElementName from its child
        /// element. XmlSerializer fills the two separately, so PhysicalOpType.Assert and
        /// ItemChoiceType.Assert on one RelOp are not derived from each other.
        /// </summary>
        Assert,
        [XmlEnum("Batch Hash Table Build")] BatchHashTableBuild,
        Bitmap,
        Broadcast,
        /// <summary>
        /// Each clustered index operation has its own member, and the enum has no flags or
        /// grouping. Code that wants every clustered index operator has to test each of these
        /// members.
        /// </summary>
        [XmlEnum("Clustered Index Delete")] ClusteredIndexDelete,
        [XmlEnum("Clustered Index Insert")] ClusteredIndexInsert,
        [XmlEnum("Clustered Index Merge")] ClusteredIndexMerge,
        [XmlEnum("Clustered Index Scan")] ClusteredIndexScan,
        /// <summary>
        /// In the showplan schema, seeks and scans of an index both come with an IndexScan element.
        /// Item therefore gives IndexScanType for either, and only PhysicalOp tells Clustered Index
        /// Seek from Clustered Index Scan.
        /// </summary>
        [XmlEnum("Clustered Index Seek")] ClusteredIndexSeek,
        [XmlEnum("Clustered Index Update")] ClusteredIndexUpdate,
        [XmlEnum("Clustered Update")] ClusteredUpdate,
        Collapse,
        [XmlEnum("Columnstore Index Delete")] ColumnstoreIndexDelete,
        [XmlEnum("Columnstore Index Insert")] ColumnstoreIndexInsert,
        [XmlEnum("Columnstore Index Merge")] ColumnstoreIndexMerge,
        [XmlEnum("Columnstore Index Scan")] ColumnstoreIndexScan,
        [XmlEnum("Columnstore Index Update")] ColumnstoreIndexUpdate,
        /// <summary>
        /// The attribute text "Compute Scalar" maps here, while the child element ComputeScalar is
        /// recorded by ItemChoiceType.ComputeScalar. The two enums are not interchangeable by
        /// value: ItemChoiceType.ComputeScalar is 1, this member is 19.
        /// </summary>
        [XmlEnum("Compute Scalar")] ComputeScalar,
        [XmlEnum("Compute To Control Node")] ComputeToControlNode,
        /// <summary>
        /// Concatenation is the attribute text, while the element Item holds for it is Concat, read
        /// into ConcatType with an array of child RelOps.
        /// </summary>
        Concatenation,
        [XmlEnum("Constant Scan")] ConstantScan,
        [XmlEnum("Constant Table Get")] ConstantTableGet,
        [XmlEnum("Control To Compute Nodes")] ControlToComputeNodes,
        [XmlEnum("Deleted Scan")] DeletedScan,
        [XmlEnum("External Broadcast")] ExternalBroadcast,
        [XmlEnum("External Export")] ExternalExport,
        [XmlEnum("External Local Streaming")] ExternalLocalStreaming,
        [XmlEnum("External Round Robin")] ExternalRoundRobin,
        [XmlEnum("External Shuffle")] ExternalShuffle,
        /// <summary>
        /// Filter is both an attribute text here and an element name in ItemChoiceType. Its Item is
        /// FilterType, the same class XmlSerializer uses for the Assert element.
        /// </summary>
        Filter,
        [XmlEnum("Foreign Key References Check")] ForeignKeyReferencesCheck,
        GbAgg,
        GbApply,
        Generic,
        Get,
        /// <summary>
        /// The attribute text is "Hash Match", while its element is Hash, read into HashType with
        /// BuildResidual, ProbeResidual and the input RelOps.
        /// </summary>
        [XmlEnum("Hash Match")] HashMatch,
        [XmlEnum("Index Delete")] IndexDelete,
        [XmlEnum("Index Insert")] IndexInsert,
        /// <summary>
        /// Index Scan and Index Seek likewise share the IndexScan element and IndexScanType, with
        /// its Predicate.
        /// </summary>
        [XmlEnum("Index Scan")] IndexScan,
        [XmlEnum("Index Seek")] IndexSeek,
        [XmlEnum("Index Spool")] IndexSpool,
        [XmlEnum("Index Update")] IndexUpdate,
        Insert,
        [XmlEnum("Inserted Scan")] InsertedScan,
        Join,
        [XmlEnum("Key Lookup")] KeyLookup,
        [XmlEnum("Local Cube")] LocalCube,
        [XmlEnum("Log Row Scan")] LogRowScan,
        [XmlEnum("Merge Interval")] MergeInterval,
        /// <summary>
        /// The attribute text "Merge Join" pairs with the element Merge and MergeType, which holds
        /// Residual and the joined RelOps. ClusteredIndexMerge, ColumnstoreIndexMerge and
        /// TableMerge are other operators despite the shared word.
        /// </summary>
        [XmlEnum("Merge Join")] MergeJoin,
        [XmlEnum("Metadata Selector")] MetadataSelector,
        /// <summary>
        /// "Nested Loops" pairs with the element NestedLoops. NestedLoopsType keeps the join
        /// Predicate and its inputs' RelOp array, in the order the elements appear.
        /// </summary>
        [XmlEnum("Nested Loops")] NestedLoops,
        [XmlEnum("Online Index Insert")] OnlineIndexInsert,
        /// <summary>
        /// Parallelism is spelled the same as attribute text, ItemChoiceType member and element
        /// name. ParallelismType keeps its Predicate and single child RelOp.
        /// </summary>
        Parallelism,
        [XmlEnum("Parameter Table Scan")] ParameterTableScan,
        Print,
        Project,
        Put,
        Rank,
        [XmlEnum("Remote Delete")] RemoteDelete,
        [XmlEnum("Remote Index Scan")] RemoteIndexScan,
        [XmlEnum("Remote Index Seek")] RemoteIndexSeek,
        [XmlEnum("Remote Insert")] RemoteInsert,
        [XmlEnum("Remote Query")] RemoteQuery,
        [XmlEnum("Remote Scan")] RemoteScan,
        [XmlEnum("Remote Update")] RemoteUpdate,
        [XmlEnum("RID Lookup")] RIDLookup,
        /// <summary>
        /// "Row Count Spool" is its own member, while ItemChoiceType.RowCountSpool and
        /// ItemChoiceType.Spool both fill Item with SpoolType. Table Spool, Index Spool and Window
        /// Spool are separate members again.
        /// </summary>
        [XmlEnum("Row Count Spool")] RowCountSpool,
        Scan,
        Segment,
        Select,
        Sequence,
        /// <summary>
        /// "Sequence Project" reads into SequenceProject. Its element is filled as
        /// ComputeScalarType, the same class as for Compute Scalar, so its DefinedValues and child
        /// RelOp are read the same way.
        /// </summary>
        [XmlEnum("Sequence Project")] SequenceProject,
        Shuffle,
        [XmlEnum("Single Source Round Robin")] SingleSourceRoundRobin,
        [XmlEnum("Single Source Shuffle")] SingleSourceShuffle,
        Sort,
        Split,
        Stream,
        /// <summary>
        /// "Stream Aggregate" pairs with the StreamAggregate element and StreamAggregateType, which
        /// has one child RelOp.
        /// </summary>
        [XmlEnum("Stream Aggregate")] StreamAggregate,
        Switch,
        [XmlEnum("Table Delete")] TableDelete,
        [XmlEnum("Table Insert")] TableInsert,
        [XmlEnum("Table Merge")] TableMerge,
        /// <summary>
        /// "Table Scan" pairs with the TableScan element. TableScanType keeps the Predicate but has
        /// no child RelOp property, so a walk through child RelOps ends there.
        /// </summary>
        [XmlEnum("Table Scan")] TableScan,
        [XmlEnum("Table Spool")] TableSpool,
        [XmlEnum("Table Update")] TableUpdate,
        /// <summary>
        /// The text here is "Table-valued function", with a hyphen and lower-case words that the
        /// identifier drops. A search of plan XML for this operator needs the XmlEnum spelling, not
        /// the member name.
        /// </summary>
        [XmlEnum("Table-valued function")] Tablevaluedfunction,
        /// <summary>
        /// Top pairs with the Top element and TopType, whose TopExpression and child RelOp are both
        /// read.
        /// </summary>
        Top,
        Trim,
        UDX,
        Union,
        [XmlEnum("Union All")] UnionAll,
        [XmlEnum("Window Aggregate")] WindowAggregate,
        /// <summary>
        /// An attribute text outside these members makes XmlSerializer.Deserialize throw an
        /// InvalidOperationException for the whole plan. An unknown child element is different: it
        /// is passed over and leaves that RelOp's Item null. Values are positions from zero, so
        /// inserting a member renumbers those after it; reading XML goes by text and is unaffected.
        /// </summary>
        [XmlEnum("Window Spool")] WindowSpool,
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class RelOpBaseType {
        /// <remarks/>
        [XmlArrayItem("DefinedValue", IsNullable=false)]
        public DefinedValuesListTypeDefinedValue[] DefinedValues { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class DefinedValuesListTypeDefinedValue {
        /// <remarks/>
        public ScalarType ScalarOperator { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ComputeScalarType : RelOpBaseType {
        /// <remarks/>
        public RelOpType RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class FilterType : RelOpBaseType {
        /// <remarks/>
        public RelOpType RelOp { get; set; }

        /// <remarks/>
        public ScalarExpressionType Predicate { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ConcatType : RelOpBaseType {
        /// <remarks/>
        [XmlElement("RelOp")]
        public RelOpType[] RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class HashType : RelOpBaseType {
        /// <remarks/>
        public ScalarExpressionType BuildResidual { get; set; }

        /// <remarks/>
        public ScalarExpressionType ProbeResidual { get; set; }

        /// <remarks/>
        [XmlElement("RelOp")]
        public RelOpType[] RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class IndexScanType : RelOpBaseType {
        /// <remarks/>
        public ScalarExpressionType Predicate { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class MergeType : RelOpBaseType {
        /// <remarks/>
        public ScalarExpressionType Residual { get; set; }

        /// <remarks/>
        [XmlElement("RelOp")]
        public RelOpType[] RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class NestedLoopsType : RelOpBaseType {
        /// <remarks/>
        public ScalarExpressionType Predicate { get; set; }

        /// <remarks/>
        [XmlElement("RelOp")]
        public RelOpType[] RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ParallelismType : RelOpBaseType {
        /// <remarks/>
        public ScalarExpressionType Predicate { get; set; }

        /// <remarks/>
        public RelOpType RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class SegmentType : RelOpBaseType {
        /// <remarks/>
        public RelOpType RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class SortType : RelOpBaseType {
        /// <remarks/>
        public RelOpType RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class SpoolType : RelOpBaseType {
        /// <remarks/>
        public RelOpType RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class StreamAggregateType : RelOpBaseType {
        /// <remarks/>
        public RelOpType RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class TableScanType : RelOpBaseType {
        /// <remarks/>
        public ScalarExpressionType Predicate { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class TopType : RelOpBaseType {
        /// <remarks/>
        public ScalarExpressionType TopExpression { get; set; }

        /// <remarks/>
        public RelOpType RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class UpdateType : RelOpBaseType {
        /// <remarks/>
        public ScalarExpressionType SetPredicate { get; set; }

        /// <remarks/>
        public RelOpType RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ScalarExpressionType {
        /// <remarks/>
        public ScalarType ScalarOperator { get; set; }
    }

    /// <summary>
    /// One scalar expression; Item holds its element (a comparison, a function call, a column, ...).
    /// </summary>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ScalarType {
        /// <remarks/>
        [XmlElement("Aggregate", typeof(AggregateType))]
        [XmlElement("Arithmetic", typeof(ArithmeticType))]
        [XmlElement("Compare", typeof(CompareType))]
        [XmlElement("Convert", typeof(ConvertType))]
        [XmlElement("IF", typeof(ConditionalType))]
        [XmlElement("Identifier", typeof(IdentType))]
        [XmlElement("Intrinsic", typeof(IntrinsicType))]
        [XmlElement("Logical", typeof(LogicalType))]
        [XmlElement("Subquery", typeof(SubqueryType))]
        [XmlElement("UserDefinedFunction", typeof(UDFType))]
        public object Item { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class AggregateType {
        /// <remarks/>
        [XmlElement("ScalarOperator")]
        public ScalarType[] ScalarOperator { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ArithmeticType {
        /// <remarks/>
        [XmlElement("ScalarOperator")]
        public ScalarType[] ScalarOperator { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class CompareType {
        /// <remarks/>
        [XmlElement("ScalarOperator")]
        public ScalarType[] ScalarOperator { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ConvertType {
        /// <remarks/>
        public ScalarType ScalarOperator { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ConditionalType {
        /// <remarks/>
        public ScalarExpressionType Condition { get; set; }

        /// <remarks/>
        public ScalarExpressionType Then { get; set; }

        /// <remarks/>
        public ScalarExpressionType Else { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class IdentType {
        /// <remarks/>
        public ColumnReferenceType ColumnReference { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ColumnReferenceType {
        /// <remarks/>
        [XmlAttribute]
        public string Database { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string Column { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class IntrinsicType {
        /// <remarks/>
        [XmlElement("ScalarOperator")]
        public ScalarType[] ScalarOperator { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class LogicalType {
        /// <remarks/>
        [XmlElement("ScalarOperator")]
        public ScalarType[] ScalarOperator { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class SubqueryType {
        /// <remarks/>
        public ScalarType ScalarOperator { get; set; }

        /// <remarks/>
        public RelOpType RelOp { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class UDFType {
        /// <remarks/>
        [XmlElement("ScalarOperator")]
        public ScalarType[] ScalarOperator { get; set; }
    }

    /// <remarks/>
    [System.Serializable]
    [XmlType(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum ReceivePlanTypeOperationOperationType {
        /// <summary>
        /// Without XmlEnum, the XML text must equal these identifiers exactly. As value zero,
        /// ReceivePlanSelect is also what a field of this type holds when nothing has set it.
        /// </summary>
        ReceivePlanSelect,
        ReceivePlanUpdate,
    }
}
