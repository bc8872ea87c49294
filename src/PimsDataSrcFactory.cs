/*
 * Maps a table key to a new data source that shares the stored object factory and connection;
 * CAPS, BUY, SELL and PROCLIM each give their own subclass.
 */
using System.Data;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
    class PimsDataSrcFactory
    {
        AspenPimsDataSource.AbsractDataObjectFactory DataObjectFactory {  get; set; }
        IDbConnection DbConnection {  get; set; }

        public PimsDataSrcFactory(AspenPimsDataSource.AbsractDataObjectFactory dataObjectFactory, IDbConnection dbConnection)
        {
            DataObjectFactory = dataObjectFactory;
            DbConnection = dbConnection;
        }
        public PimsDataSrc CreateDataSrc(string PimsTable)
        {
            switch(PimsTable)
            {
                case "CAPS":
                    return new PimsCapacityDataSrc(DataObjectFactory, DbConnection);
                case "BUY":
                    return new PimsBuyDataSrc(DataObjectFactory, DbConnection);
                case "SELL":
                    return new PimsSaleDataSrc(DataObjectFactory, DbConnection);
                case "PROCLIM":
                    return new PimsPCapacityDataSrc(DataObjectFactory, DbConnection);
            }

            // Any other key, including null or a different letter case, returns null, so callers
            // must check.
            return null;
        }
    }
}
