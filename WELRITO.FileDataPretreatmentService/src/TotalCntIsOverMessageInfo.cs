/*
 * Payload carrying the department trees and their total selection limit.
 */
using System.Collections.Generic;


namespace WELRITO.FileDataPretreatmentService
{
    public class TotalCntIsOverMessageInfo
    {
        public List<Department> DepartmentList { get; set; }
        public int TotalCnt { get; set; }
    }
}
