/*
 * Reads process capacity limits by joining PrProcessCapacityLimit to PrProcessCapacity. Unlike the
 * other sources, it also returns SolutionID, CaseID, ModelID, MinValue, MaxValue and Description.
 * Zero marginal values are excluded in SQL, and the case filter is applied afterwards in memory.
 */
using System.Data;
using Belnelia.SupplyChain.DotNet.Util;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
    class PimsPCapacityDataSrc : PimsDataSrc
    {
 
		public PimsPCapacityDataSrc(AspenPimsDataSource.AbsractDataObjectFactory dataObjectFactory, IDbConnection dbConnection)
            : base(dataObjectFactory, dbConnection)
		{
		}

        override public string GetSelectSQL()
        {
            string prefixFields = " ";
            string prefixTables = "PrProcessCapacity, ";
            string suffixConditions = " WHERE PrProcessCapacityLimit.ProcessCapacityID=PrProcessCapacity.ProcessCapacityID ";
            suffixConditions += " AND PrProcessCapacityLimit.CaseID=PrProcessCapacity.CaseID";
            // Rows whose marginal value is zero are dropped by the database before the case filter
            // runs in code.
            suffixConditions += " AND PrProcessCapacityLimit.MarginalValue<>0";
            if (IsMultiPeriodModel)
            {
                prefixFields += "PrPeriod.Tag AS PeriodID, ";
                prefixTables += "PrPeriod, ";
                suffixConditions += " AND PrProcessCapacityLimit.PeriodID=PrPeriod.PeriodID";
                suffixConditions += " AND PrProcessCapacityLimit.SolutionID=PrPeriod.SolutionID ";
                suffixConditions += " AND PrProcessCapacityLimit.CaseID=PrPeriod.CaseID";
            }

            if (IsMultiPlantModel)
            {
                prefixFields += "DM.ModelName, ";
                prefixTables += "( SELECT PrDepot.SolutionID, PrDepot.Description AS ModelName, PrDepot.DepotID AS ModelID FROM PrDepot UNION SELECT SolutionID, ModelName, ModelID FROM PrModel) DM, ";
                // Plant joins also tie the limit to PrProcessCapacity on SolutionID and ModelID,
                // as in the capacity source.
                suffixConditions += " AND PrProcessCapacityLimit.ModelID=DM.ModelID";
                suffixConditions += " AND PrProcessCapacityLimit.SolutionID=DM.SolutionID ";
                suffixConditions += " AND PrProcessCapacityLimit.SolutionID=PrProcessCapacity.SolutionID ";
                suffixConditions += " AND PrProcessCapacityLimit.ModelID=PrProcessCapacity.ModelID";
            }

            // The optional period and plant columns land between CaseID and ModelID, so column
            // positions shift with the model type; a multi-period model puts PeriodID third.
            string selectSQL = "SELECT PrProcessCapacityLimit.SolutionID, PrProcessCapacityLimit.CaseID, " + prefixFields + " PrProcessCapacityLimit.ModelID, " +
                                        "PrProcessCapacityLimit.ProcessCapacityID, PrProcessCapacityLimit.Activity, " +
                                        "PrProcessCapacityLimit.MarginalValue, PrProcessCapacityLimit.MinValue, PrProcessCapacityLimit.MaxValue, " +
                                        "PrProcessCapacity.Tag, PrProcessCapacity.Description" +
                                        " FROM " + prefixTables + GetTableName() + suffixConditions;
            return selectSQL;
        }

        override public string GetTableName()
        {
            return "PrProcessCapacityLimit";
        }

        override public void LoadData(int caseId, PimsModelType modelType)
        {
            base.LoadData(caseId, modelType);
            ReadData();
            // The query reads the limits of every case, so only this case's rows are kept.
            DataTable dt = GetDataTable();
            foreach (DataRow row in dt.Select())
            {
                // For case 3, rows with CaseID 1, 3 and 3 leave two rows. Iterating the array from
                // Select() lets rows be removed from dt.Rows without changing the collection being
                // enumerated.
                if (System.Convert.ToInt32(row["CaseID"]) != caseId)
                {
                    dt.Rows.Remove(row);
                }
            }
        }
    }
}
