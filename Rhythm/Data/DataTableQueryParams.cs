/*
 * Binds the paging and ordering values sent by a DataTables request; each Order entry is read for
 * its "column" and "dir" strings.
 */
using System.Collections.Generic;

namespace Rhythm.Data
{
    public class DataTableQueryParams
    {


        public int Draw { get; set; }
        public int start { get; set; }
        public int length { get; set; }

        public List<Dictionary<string, string>> Order { get; set; }
    }
}
