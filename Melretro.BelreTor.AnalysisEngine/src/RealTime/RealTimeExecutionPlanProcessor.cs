using Melretro.BelreTor.Common.ShowPlan;
using RTAE = Melretro.BelreTor.AnalysisEngine.RealTime;


namespace Melretro.BelreTor.AnalysisEngine.RealTime
{
    /// <summary>
    /// Execution plan procesor used for real time analysis only.
    /// </summary>
    internal abstract class RealTimeExecutionPlanProcessor
    {

        #region ctor

        public RealTimeExecutionPlanProcessor() { }

        #endregion


        #region Process


        /// <summary>
        /// Process the batch sequence of the ShowPlanXml object.
        /// </summary>
        /// <param name="plan"></param>
        public virtual void Process(ShowPlanXML plan) {
            if (plan == null) {
                return;
            }

            if (plan.BatchSequence == null) {
                return;
            }

            // Each BatchSequence entry is an array of statement blocks.
            foreach (StmtBlockType[] blocks in plan.BatchSequence) {
                Process(blocks);
            }
        }



        public virtual void Process(StmtBlockType[] blocks) {
            if (blocks == null) {
                return;
            }

            foreach (StmtBlockType block in blocks) {
                Process(block);
            }
        }



        public virtual void Process(StmtBlockType block) {
            if (block == null) {
                return;
            }

            if (block.Items == null) {
                return;
            }

            foreach (BaseStmtInfoType item in block.Items) {
                Process(item);
            }
        }



        /// <summary>
        /// We will not be recommending anything for statements which are invoked 
        /// by a stored procedure.
        /// </summary>
        /// <param name="stmt"></param>
        public virtual void Process(BaseStmtInfoType stmt) {
            // Statement types not listed below are skipped without any notice.
            if (stmt is StmtSimpleType) {
                if (IsSystemStoredProc((StmtSimpleType)stmt)) {
                    // Any statement with a non-empty ProcName is skipped. Nothing checks that the
                    // procedure is a system one.
                    return; // A Bug in SP Counter - summary execution time may be incorrect, so ignore the recommendations.
                } else {
                    Process((StmtSimpleType)stmt);
                }
            } else if (stmt is StmtCondType) {
                Process((StmtCondType)stmt);
            } else if (stmt is StmtCursorType) {
                Process((StmtCursorType)stmt);
            } else if (stmt is StmtReceiveType) {
                Process((StmtReceiveType)stmt);
            } else if (stmt is StmtUseDbType) {
                Process((StmtUseDbType)stmt);
            }
        }



        private bool IsSystemStoredProc(StmtSimpleType sst) {
            if (sst == null) {
                return false;
            }

            if (sst.StoredProc == null) {
                return false;
            }

            if (string.IsNullOrEmpty(sst.StoredProc.ProcName)) {
                return false;
            }

            return true;
        }









        #region Right Now
        public virtual void Process(StmtCursorType stmt) {
            if (stmt != null) {
                Process(stmt.CursorPlan);
            }
        }



        public virtual void Process(CursorPlanType cpt) {
            if (cpt != null) {
                Process(cpt.Operation);
            }
        }



        public virtual void Process(CursorPlanTypeOperation[] ops) {
            if (ops != null) {
                foreach (CursorPlanTypeOperation op in ops) {
                    Process(op);
                }
            }
        }



        public virtual void Process(CursorPlanTypeOperation op) {
            if (op != null) {
                Process(op.QueryPlan);
            }
        }


        #endregion

        #region Future Implementations Related to dtc
        public virtual void Process(StmtReceiveType stmt) {
            if (stmt != null) {
                Process(stmt.ReceivePlan);
            }
        }



        public virtual void Process(ReceivePlanTypeOperation[] ops) {
            if (ops != null) {
                foreach (ReceivePlanTypeOperation op in ops) {
                    Process(op);
                }
            }
        }



        public virtual void Process(ReceivePlanTypeOperation op) {
            if (op != null) {
                Process(op.QueryPlan);
            }
        }
        #endregion


        #region No Implementation by default
        /// <summary>
        /// USE statements contribute nothing by default.
        /// </summary>
        public virtual void Process(StmtUseDbType stmt) {
        }
        #endregion



        #region Recursive Methods

        /// <summary>
        /// Recursively process deep into the sub-operators.
        /// </summary>
        /// <param name="stmt"></param>
        public virtual void Process(StmtSimpleType stmt) {
            if (stmt != null) {
                Process(stmt.QueryPlan);
            }
        }



        /// <summary>
        /// Recursively process deep into the sub-operators.
        /// </summary>
        /// <param name="stmt"></param>
        public virtual void Process(StmtCondType stmt) {
            if (stmt != null) {
                Process(stmt.Condition);
            }
        }



        /// <summary>
        /// Recursively process deep into the sub-operators.
        /// </summary>
        /// <param name="stmt"></param>
        public virtual void Process(StmtCondTypeCondition cond) {
            if (cond != null) {
                Process(cond.QueryPlan);
            }
        }



        /// <summary>
        /// Essentially, the logic of the class is implemented here.
        /// Normally, the operators are like a tree, and they branches off based on
        /// the recursive calls of this method.
        /// </summary>
        /// <param name="plan"></param>
        public virtual void Process(QueryPlanType plan) {}

        #endregion


        #endregion


    }
}
