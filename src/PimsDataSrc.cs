/*
 * Common base for the table-specific sources. It keeps the case id as text for query building,
 * plus two flags for the model's period and plant layout, and LoadData sets all three before a
 * subclass reads.
 */
using System.Collections.Generic;
using System.Data;
using Belnelia.SupplyChain.DotNet.Util;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
    abstract class PimsDataSrc : AspenPimsDataSource.AbstractPimsDataSrc
    {
        protected string caseId;
        public bool IsMultiPlantModel {  get; set; }

        public bool IsMultiPeriodModel { get; set; }

        public PimsDataSrc(AspenPimsDataSource.AbsractDataObjectFactory dataObjectFactory, IDbConnection dbConnection)
            : base(dataObjectFactory, dbConnection)
        {
            IsMultiPlantModel = false;
            IsMultiPeriodModel = false;
        }

        public void SetModelType(PimsModelType modelType)
        {
            // Period tests bit value 2 and plant tests bit value 4. For example, 7 sets both, 3
            // sets only period, 5 sets only plant, and 1 sets neither.
            IsMultiPlantModel = (((int)modelType & 5) >> 1) != 0;
            IsMultiPeriodModel = (((int)modelType & 3) >> 1) != 0;
        }

        virtual public void LoadData(int caseId, PimsModelType modelType)
        {
            // Kept as decimal text so subclasses can append it straight into SQL; 12 becomes "12".
            this.caseId = caseId.ToString();
            SetModelType(modelType);
        }

        public void JoinDataTable(string tableName, ref System.Data.DataTable dt)
        {
            List<string> colsToJoin = new List<string> { "Activity", "MarginalValue" };
            // Merges this source's Activity and MarginalValue into dt, matching rows on Tag; dt is
            // passed by ref, so the helper may replace it.
            DtJoinHelper.JoinDataTable(tableName, "Tag", colsToJoin, GetDataTable(),ref dt);
        }
 
	}
}
