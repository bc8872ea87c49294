/*
 * Reads purchase results for one case. LoadData stores the case id and model flags and then reads.
 * GetSelectSQL builds an implicit-join query over PrPurchase, PrStream and PrSolutionID filtered
 * to that case. It adds a period column and table for multi-period models and a depot-or-model
 * name for multi-plant models.
 */
using System.Data;
using Belnelia.SupplyChain.DotNet.Util;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
    class PimsBuyDataSrc : PimsDataSrc
    {
        public PimsBuyDataSrc(AspenPimsDataSource.AbsractDataObjectFactory dataObjectFactory, IDbConnection dbConnection)
            : base(dataObjectFactory, dbConnection)
        {
        }

        override public string GetSelectSQL()
        {
            string prefixFields = " ";
            string prefixTables = "PrSolutionID, PrStream, ";
            string suffixConditions = " WHERE PrPurchase.StreamID=PrStream.StreamID ";
            suffixConditions += " AND PrPurchase.CaseID=PrStream.CaseID";
            suffixConditions += " AND PrPurchase.SolutionID=PrSolutionID.SolutionID";
            suffixConditions += " AND PrPurchase.CaseID=" + caseId;
            // Each prefix piece ends with a comma and space so the fixed field list and the
            // purchase table can follow; for case 12 in a single-period, single-plant model the
            // query ends "FROM PrSolutionID, PrStream, PrPurchase WHERE ... AND
            // PrPurchase.CaseID=12".
            if (IsMultiPeriodModel)
            {
                prefixFields += "PrPeriod.Tag AS PeriodID, ";
                prefixTables += "PrPeriod, ";
                suffixConditions += " AND PrPurchase.PeriodID=PrPeriod.PeriodID ";
                suffixConditions += " AND PrPurchase.SolutionID=PrPeriod.SolutionID ";
                suffixConditions += " AND PrPurchase.CaseID=PrPeriod.CaseID";
            }

            if (IsMultiPlantModel)
            {
                prefixFields += "DM.ModelName, ";
                // DM merges depots and models into one ModelID and ModelName set; purchases link
                // to it through NodeID.
                prefixTables += "( SELECT PrDepot.SolutionID, PrDepot.Description AS ModelName, PrDepot.DepotID AS ModelID FROM PrDepot UNION SELECT SolutionID, ModelName, ModelID FROM PrModel) DM, ";
                suffixConditions += " AND PrPurchase.NodeID=DM.ModelID";
                suffixConditions += " AND PrPurchase.SolutionID=DM.SolutionID ";
            }
            string selectSQL = "SELECT " + prefixFields + " PrPurchase.StreamID, PrPurchase.Activity, " +
                                        "PrPurchase.MarginalValue, PrStream.Tag" +
                                        " FROM " + prefixTables + GetTableName() + suffixConditions;
            return selectSQL;
        }

        override public string GetTableName()
        {
            return "PrPurchase";
        }

        override public void LoadData(int caseId, PimsModelType modelType)
        {
            base.LoadData(caseId, modelType);
            ReadData();
        }
    }
}
