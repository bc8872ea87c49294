/*
 * Reads capacity limits for one case, joining PrCapacityLimit to PrCapacity and PrSolutionID with
 * the same period and plant extensions as the other sources. After the read, every Tag in the
 * loaded table is given a "C" prefix.
 */
using System.Data;
using Belnelia.SupplyChain.DotNet.Util;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
    class PimsCapacityDataSrc : PimsDataSrc
    {
 
		public PimsCapacityDataSrc(AspenPimsDataSource.AbsractDataObjectFactory dataObjectFactory, IDbConnection dbConnection)
            : base(dataObjectFactory, dbConnection)
		{
		}

        override public string GetSelectSQL()
		{
            string prefixFields = " ";
            string prefixTables = "PrSolutionID, PrCapacity, ";
            string suffixConditions = " WHERE PrCapacityLimit.CapacityID=PrCapacity.CapacityID ";
            suffixConditions += " AND PrCapacityLimit.CaseID=PrCapacity.CaseID";
            suffixConditions += " AND PrCapacityLimit.SolutionID=PrSolutionID.SolutionID";
            suffixConditions += " AND PrCapacityLimit.CaseID=" + caseId;
			if (IsMultiPeriodModel)
			{
                prefixFields += "PrPeriod.Tag AS PeriodID, ";
                prefixTables += "PrPeriod, ";
                suffixConditions += " AND PrCapacityLimit.PeriodID=PrPeriod.PeriodID";
                suffixConditions += " AND PrCapacityLimit.SolutionID=PrPeriod.SolutionID ";
                suffixConditions += " AND PrCapacityLimit.CaseID=PrPeriod.CaseID";
            }

			if (IsMultiPlantModel)
			{
                prefixFields += "DM.ModelName, ";
                prefixTables += "( SELECT PrDepot.SolutionID, PrDepot.Description AS ModelName, PrDepot.DepotID AS ModelID FROM PrDepot UNION SELECT SolutionID, ModelName, ModelID FROM PrModel) DM, ";
                // In multi-plant models the limit is also matched to PrCapacity on SolutionID and
                // ModelID, besides linking its ModelID to the merged depot and model names in DM.
                suffixConditions += " AND PrCapacityLimit.ModelID=DM.ModelID";
                suffixConditions += " AND PrCapacityLimit.SolutionID=DM.SolutionID ";
                suffixConditions += " AND PrCapacityLimit.SolutionID=PrCapacity.SolutionID ";
                suffixConditions += " AND PrCapacityLimit.ModelID=PrCapacity.ModelID";
            }
            string selectSQL = "SELECT " + prefixFields + " PrCapacityLimit.CapacityID, PrCapacityLimit.Activity, " +
                                        "PrCapacityLimit.MarginalValue, PrCapacity.Tag" +
                                        " FROM " + prefixTables + GetTableName() + suffixConditions;
            return selectSQL;
		}

        override public string GetTableName()
		{
			return "PrCapacityLimit";
		}

        override public void LoadData(int caseId, PimsModelType modelType)
		{
            // base.LoadData first sets caseId and the model flags that GetSelectSQL builds the
            // query from; ReadData comes after.
            base.LoadData(caseId, modelType);
			ReadData();
			DataTable dt = GetDataTable();
			foreach (DataRow row in dt.Rows)
			{
				// Changes the table in place, so a Tag of X1 becomes CX1, and a DBNull Tag becomes
				// just C because DBNull converts to an empty string. JoinDataTable matches on Tag,
				// so joins see the prefixed values.
				row["Tag"] = "C" + row["Tag"];
			}
		}
	}
}
