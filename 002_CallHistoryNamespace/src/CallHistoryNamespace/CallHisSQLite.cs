using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;


using System.Windows.Forms;


namespace CallHistoryNamespace
{
    public class CallHisSQLite : VippieCommon.SQLbase
    {
        /// <summary>
        /// Rows cached from the last load; stays null until a load has run, and the count then
        /// reads as zero.
        /// </summary>
        static DataTable currentCallHisTable = null;




        public CallHisSQLite()
        {

        }




        /// <summary>
        /// Points the base store at the given database file and initializes it before any history
        /// is read.
        /// </summary>
        public static void setFile(string DBFileName)
        {

            VippieCommon.SQLbase.setFile(DBFileName);
            initialize();
        }


        //--------------------------------------------------------------
        // Method: getCallHisCount
        // Purpose:   Get Callhistory Count
        //--------------------------------------------------------------
        public static Int32 getCallHisCount()
        {
            // A null table means nothing has been loaded yet, so zero rows are reported instead of
            // throwing.
            if (currentCallHisTable != null)
            {
                return currentCallHisTable.Rows.Count;
            }
            else
            {
                return 0;
            }
        }


        public void ReleaseResources()
        {
            GC.SuppressFinalize(this);
        }


        ~CallHisSQLite()
        {
        }



    }



}
