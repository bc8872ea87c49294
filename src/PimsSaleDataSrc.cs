/*
 * Reads sales results for one case and mirrors the purchase source, with PrSale in place of
 * PrPurchase. It builds an implicit join to PrStream and PrSolutionID on the case id, widened by
 * period and plant joins as the model flags require.
 */
using System.Data;
using Belnelia.SupplyChain.DotNet.Util;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
    class PimsSaleDataSrc : PimsDataSrc
    {
        public PimsSaleDataSrc(AspenPimsDataSource.AbsractDataObjectFactory dataObjectFactory, IDbConnection dbConnection)
            : base(dataObjectFactory, dbConnection)
        {
        }

        override public string GetSelectSQL()
        {
            string prefixFields = " ";
            string prefixTables = "PrSolutionID, PrStream, ";
            string suffixConditions = " WHERE PrSale.StreamID=PrStream.StreamID ";
            suffixConditions += " AND PrSale.CaseID=PrStream.CaseID";
            suffixConditions += " AND PrSale.SolutionID=PrSolutionID.SolutionID";
            // caseId stays null until LoadData sets it, and null appends as nothing, so this
            // condition only gets a value after LoadData.
            suffixConditions += " AND PrSale.CaseID=" + caseId;
            if (IsMultiPeriodModel)
            {
                prefixFields += "PrPeriod.Tag AS PeriodID, ";
                prefixTables += "PrPeriod, ";
                suffixConditions += " AND PrSale.PeriodID=PrPeriod.PeriodID";
                suffixConditions += " AND PrSale.SolutionID=PrPeriod.SolutionID ";
                suffixConditions += " AND PrSale.CaseID=PrPeriod.CaseID";
            }

            if (IsMultiPlantModel)
            {
                prefixFields += "DM.ModelName, ";
                prefixTables += "( SELECT PrDepot.SolutionID, PrDepot.Description AS ModelName, PrDepot.DepotID AS ModelID FROM PrDepot UNION SELECT SolutionID, ModelName, ModelID FROM PrModel) DM, ";
                // Sales link to the merged depot and model set DM through NodeID; unlike the
                // capacity sources, no extra ModelID match is added.
                suffixConditions += " AND PrSale.NodeID=DM.ModelID";
                suffixConditions += " AND PrSale.SolutionID=DM.SolutionID ";
            }
            string selectSQL = "SELECT " + prefixFields + " PrSale.StreamID, PrSale.Activity, " +
                                        "PrSale.MarginalValue, PrStream.Tag" +
                                        " FROM " + prefixTables + GetTableName() + suffixConditions;
            return selectSQL;
        }

        override public string GetTableName()
        {
            return "PrSale";
        }

        override public void LoadData(int caseId, PimsModelType modelType)
        {
            // The flags and case id must be set before ReadData, which is why the base call comes
            // first.
            base.LoadData(caseId, modelType);
            ReadData();
        }
    }
}
