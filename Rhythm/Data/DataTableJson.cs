/*
 * Carries one page of table rows back to the client, along with paging counts and the total-count
 * fields that jQuery DataTables reads.
 */
namespace Rhythm.Data
{
    public class DataTableJson 
    {
        public int Page { get; set; }
        public int Limit { get; set; }
        public int PageCount { get; set; }
        public int recordsTotal { get; set; }

        public object Data { get; set; }

        // jquery datatables legacy

        public int iTotalRecords { get; set; }
        public int iTotalDisplayRecords { get; set; }



    }


}
