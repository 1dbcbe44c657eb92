/*
 * Walks showplan objects through the base traversal class and sorts each one it is handed into
 * three expression kinds: intrinsic calls, user-defined function calls and conversions. Each kind
 * goes to its own empty virtual hook that a subclass overrides to inspect it. The other helpers
 * answer questions about the plan around the current node. They check whether the parent
 * relational operator reads rows by scanning, and whether scalar arguments refer to a real table
 * column, meaning one with both a database name and a column name. The same two-name rule is used
 * both to return a column reference and to test for one, so the two checks agree.
 */
using System;
using Common = Melretro.BelreTor.Common;

namespace Melretro
{
    namespace BelreTor
    {
        namespace AnalysisEngine
        {
            namespace ExecutionPlan
            {
                /// <summary>
                /// The constructor only hands the system object manager to the base class, and it
                /// keeps no state of its own.
                /// </summary>
                internal class ExecutionPlanOperators : Helpers.TraverseObjectProps
                {
                    public ExecutionPlanOperators(Common.Helpers.SqlSystemObjectManager ssom)
                        : base(ssom)
                    {
                    
                    }

                    /// <summary>
                    /// The three type tests are independent ifs with no else, so an object matching
                    /// more than one tested type gets each matching hook. Null yields false; any
                    /// other object yields true, whether or not a hook ran.
                    /// </summary>
                    protected override bool Process(Object o)
                    {
                        if (o == null)
                            return false;

                        if (o is Common.ShowPlan.IntrinsicType)
                            Process((Common.ShowPlan.IntrinsicType)o);

                        if (o is Common.ShowPlan.UDFType)
                            Process((Common.ShowPlan.UDFType)o);
                            
                        if(o is Common.ShowPlan.ConvertType)
                            Process((Common.ShowPlan.ConvertType)o);

                        return true;
                    }
                    
                    /// <summary>
                    /// Uses the RelOpType that GetParent returns for the current position. The
                    /// result is false when no such parent exists and true only for Scan, Stream or
                    /// ClusteredIndexScan physical operators.
                    /// </summary>
                    protected bool IsScan()
                    {
                        Common.ShowPlan.RelOpType scan_oper = GetParent<Common.ShowPlan.RelOpType>();
                        if (scan_oper == null)
                            return false;

                        if (Common.ShowPlan.PhysicalOpType.Scan == scan_oper.PhysicalOp ||
                            Common.ShowPlan.PhysicalOpType.Stream == scan_oper.PhysicalOp ||
                            Common.ShowPlan.PhysicalOpType.ClusteredIndexScan == scan_oper.PhysicalOp)
                            return true;

                        return false;
                    }

                    protected virtual void Process(Common.ShowPlan.IntrinsicType it)
                    {
                    }

                    protected virtual void Process(Common.ShowPlan.UDFType udf)
                    {
                    }

                    protected virtual void Process(Common.ShowPlan.ConvertType ct)
                    {
                    }

                    /// <summary>
                    /// Returns the first element that resolves to a table column. For example, with
                    /// a constant and then an identifier with Database "db" and Column "c", it
                    /// returns the second one's reference. A null array or no match gives null.
                    /// </summary>
                    protected Common.ShowPlan.ColumnReferenceType GetColumnInfo(Common.ShowPlan.ScalarType[] ast)
                    {
                        if (ast == null)
                            return null;

                        Common.ShowPlan.ColumnReferenceType cr = null;
                        foreach (Common.ShowPlan.ScalarType st in ast)
                        {
                            if ((cr = GetColumnInfo(st)) != null)
                                return cr;
                        }
                        return null;
                    }

                    /// <summary>
                    /// Applies the same Database and Column tests as
                    /// IsTableColumn(ColumnReferenceType), so a non-null result here matches
                    /// IsTableColumn returning true for the same scalar.
                    /// </summary>
                    protected Common.ShowPlan.ColumnReferenceType GetColumnInfo(Common.ShowPlan.ScalarType st)
                    {
                        if (st.Item is Common.ShowPlan.IdentType)
                        {
                            Common.ShowPlan.IdentType it = st.Item as Common.ShowPlan.IdentType;
                            if (it != null)
                            {
                                if (it.ColumnReference == null)
                                    return null;

                                if (String.IsNullOrEmpty(it.ColumnReference.Database))
                                    return null;

                                if (String.IsNullOrEmpty(it.ColumnReference.Column))
                                    return null;

                                return it.ColumnReference;
                            }
                        }

                        return null;
                    }

                    /// <summary>
                    /// True as soon as any element qualifies, and false for a null or empty array.
                    /// </summary>
                    protected bool IsTableColumn(Common.ShowPlan.ScalarType[] ast)
                    {
                        if (ast == null)
                            return false;

                        foreach (Common.ShowPlan.ScalarType st in ast)
                        {
                            if (IsTableColumn(st))
                                return true;
                        }
                        return false;
                    }

                    protected bool IsTableColumn(Common.ShowPlan.ScalarType st)
                    {
                        return (st.Item is Common.ShowPlan.IdentType && IsTableColumn(st.Item as Common.ShowPlan.IdentType));
                    }

                    protected bool IsTableColumn(Common.ShowPlan.IdentType it)
                    {
                        if (it == null)
                            return false;

                        return IsTableColumn(it.ColumnReference);
                    }

                    /// <summary>
                    /// A reference counts as a table column only when both Database and Column are
                    /// non-empty, and null counts as not a column.
                    /// </summary>
                    protected bool IsTableColumn(Common.ShowPlan.ColumnReferenceType c)
                    {
                        if (c == null)
                            return false;

                        //All Database Systems views do not have Databse nor Column name
                        if (String.IsNullOrEmpty(c.Database))
                            return false;

                        //Filter based on colum name
                        if (String.IsNullOrEmpty(c.Column))
                            return false;

                        return true;
                    }
                }
            }
        }
    }
}
