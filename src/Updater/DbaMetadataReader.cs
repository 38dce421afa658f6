/*
 * Gives update detectors a database timestamp, either read from a DBA's status or fixed at 0 by
 * the null reader.
 */
using Dial.Catalogues.UpdateDetection;

namespace Dial.PlugIns.Gold.Offline.Updater
{
    public class DbaMetadataReader : IDatabaseMetadataReader
    {
        private readonly Structure.DBA _dba;

        public DbaMetadataReader(Structure.DBA dba)
        {
            _dba = dba;
        }

        public long GetTimestamp()
        {
            // Opens only a never-opened connection but closes it after reading, so a successful
            // call leaves the DBA closed.
            if (_dba.State == Structure.DBA.DBState.eDBNotOpened)
                _dba.OpenDBConnection();

            long timestamp = System.Convert.ToInt64(_dba.GetDatabaseStatus("DBTimestamp", false));

            _dba.CloseDBConnection();

            return timestamp;
        }
    }

    public class NullMetadataReader : IDatabaseMetadataReader
    {
        public long GetTimestamp()
        {
            return 0;
        }
    }
}
