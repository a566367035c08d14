/*
 * Keeps the call history in a SQLite table and hands it to the list as unmanaged records. setFile
 * picks the database and creates the table if it is missing; updateCallHis then reloads every row,
 * oldest first, into one DataTable and a block of CALL_HISTORY_STRUCT records whose strings are
 * separate unmanaged Unicode buffers. getCallHisCount and getCallHisAtInd read that snapshot.
 * removeCallHisAtInd and clearRecordingAtInd change the database through the id of a snapshot row,
 * so their effect appears only after the next updateCallHis. All state is static, so every
 * instance shares one snapshot.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Runtime.InteropServices;


using System.Windows.Forms;


namespace CallHistoryNamespace
{
    /// <summary>
    /// One call of the history, as the list reads it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CALL_HISTORY_STRUCT
    {
        public char* caption;   // the other party: its number, or "name <number>"
        public Int32 type;      // call kind: 0 dialed, 1 received, 3 missed, 4 and 5 recorded
        public char* details;   // when the call was
        public char* myNumber;  // the local number of the call
        public char* recFile;   // the recording's file in the recordings folder; empty when none
    }

    public class CallHisSQLite : VippieCommon.SQLbase
    {
        /// <summary>
        /// Null until the first updateCallHis; its row i and record i describe the same call.
        /// </summary>
        static DataTable currentCallHisTable = null;

        /// <summary>
        /// The unmanaged records of currentCallHisTable and their strings, freed at the next update.
        /// </summary>
        static IntPtr records = IntPtr.Zero;
        static System.Collections.Generic.List<IntPtr> recordStrings = new System.Collections.Generic.List<IntPtr>();




        public CallHisSQLite()
        {

        }




        public static void setFile(string DBFileName)
        {

            // The base file must be set first, because initialize runs its statement against it.
            VippieCommon.SQLbase.setFile(DBFileName);
            initialize();
        }


        public static void initialize()
        {
            // IF NOT EXISTS makes repeated calls harmless on an existing database; the text
            // columns other than caption default to ''.
            execute("CREATE TABLE IF NOT EXISTS call_history (id INTEGER PRIMARY KEY AUTOINCREMENT, type INTEGER NOT NULL, " +
                "caption TEXT NOT NULL, details TEXT NOT NULL DEFAULT '', my_number TEXT NOT NULL DEFAULT '', rec_file TEXT NOT NULL DEFAULT '')");
        }

        //--------------------------------------------------------------
        // Method: updateCallHis
        // Purpose:   Reloads the history, oldest call first
        //--------------------------------------------------------------
        public static unsafe void updateCallHis()
        {
            // Every pointer handed out by getCallHisAtInd dies here, so callers must not keep one
            // across a reload. On the first call records is IntPtr.Zero, which FreeHGlobal
            // ignores.
            foreach (IntPtr str in recordStrings)
                Marshal.FreeHGlobal(str);
            recordStrings.Clear();
            Marshal.FreeHGlobal(records);

            currentCallHisTable = query("SELECT id, type, caption, details, my_number, rec_file FROM call_history ORDER BY id");
            // Math.Max keeps the allocation at least one record, so an empty table still gets a
            // real block.
            records = Marshal.AllocHGlobal(sizeof(CALL_HISTORY_STRUCT) * Math.Max(1, currentCallHisTable.Rows.Count));
            for (int i = 0; i < currentCallHisTable.Rows.Count; i++)
            {
                DataRow row = currentCallHisTable.Rows[i];
                CALL_HISTORY_STRUCT* record = (CALL_HISTORY_STRUCT*)records + i;
                record->caption = recordString(row["caption"]);
                record->type = Convert.ToInt32(row["type"]);
                record->details = recordString(row["details"]);
                record->myNumber = recordString(row["my_number"]);
                record->recFile = recordString(row["rec_file"]);
            }
        }

        private static unsafe char* recordString(object value)
        {
            // StringToHGlobalUni adds a terminating null, which lets new string(char*) read the
            // text back.
            IntPtr str = Marshal.StringToHGlobalUni(value.ToString());
            recordStrings.Add(str);
            return (char*)str;
        }

        public static unsafe CALL_HISTORY_STRUCT* getCallHisAtInd(int index)
        {
            // index must be below getCallHisCount(); 0 is the oldest call.
            return (CALL_HISTORY_STRUCT*)records + index;
        }

        public static void removeCallHisAtInd(int index)
        {
            // index counts rows of the last loaded table, oldest first; the DataTable itself is
            // not changed, so getCallHisCount stays the same until the next reload.
            execute("DELETE FROM call_history WHERE id = @p0", currentCallHisTable.Rows[index]["id"]);
        }

        public static void clearRecordingAtInd(int index)
        {
            execute("UPDATE call_history SET rec_file = '' WHERE id = @p0", currentCallHisTable.Rows[index]["id"]);
        }

        //--------------------------------------------------------------
        // Method: getCallHisCount
        // Purpose:   Get Callhistory Count
        //--------------------------------------------------------------
        public static Int32 getCallHisCount()
        {
            // Returns 0 before the first updateCallHis.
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
