/*
 * Defines integer result codes for database operations and turns a code into a Chinese message for
 * display. Two lookups share the same code values: one for general data operations and one for
 * version data, which words -2 differently and recognizes fewer codes. A code with no matching
 * case in either lookup gets the same fallback "unknown error code" text.
 */
namespace DBService.Common
{
    public class DBErrorCode
    {
        /// <summary>
        /// Zero means success and each failure code is a distinct negative number, so any result
        /// below zero is a failure.
        /// </summary>
        public static readonly int DB_SUCCESSFULLY = 0;
        public static readonly int DB_FAILED = -1;
        public static readonly int DB_OBJECT_EXIST = -2;
        public static readonly int DB_OBJECT_NOEXIST = -3;
        public static readonly int DB_FIELD_CONLIFT = -4;
        public static readonly int DB_OBJECT_NOLINKDATA = -5;
        public static readonly int DB_OBJECT_INVALID = -6;
        public static readonly int DB_FIELD_INVALID = -7;
        public static readonly int DB_OBJECT_LINKDATAEXIST = -8;
        public static readonly int DB_FIELD_NOPKEY = -9;
        public static readonly int DB_BUSSINESSID_ISZERO = -10;
        public static readonly int DB_NoData = -11;
        public static readonly int BUSSINESS_REASON = -12;
        public static readonly int DB_UNKNON_EXCEPTION = -255;

        /// <summary>
        /// The cases use literal numbers rather than the fields above because case labels must be
        /// constants, and static readonly fields are not; a change to a field's value has to be
        /// repeated here.
        /// </summary>
        public static string GetErrorCodeString(int errorCode)
        {
            switch (errorCode)
            {
                case 0:
                    return "成功";
                case -1:
                    return "字段错误";
                case -2:
                    return "此ID已存在.";
                case -3:
                    return "对象不存在";
                case -4:
                    return "字段冲突";
                case -5:
                    return "找不到关联数据,无法添加";
                case -6:
                    return "对象无效";
                case -7:
                    return "有属性的值为空";
                case -8:
                    return "关联数据存在,无法删除";
                case -9:
                    return "没有提供有效主键，无法更新";
                case -10:
                    return "ID不能为0";
                // -11 (DB_NoData) has no case in this switch, so it reaches the fallback at the
                // end.
                case -12:
                    return "业务原因,数据操作失败";
                case -255:
                    return "未知错误";
            }
            // Reached for any code without a case, such as -11, any positive value or a code from
            // another source.
            return "未知错误码";
        }

        /// <summary>
        /// 获取版本数据操作的错误码描述
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public static string GetVersionErrorCodeString(int errorCode)
        {
            // Recognizes only 0, -1, -2, -3, -4, -6 and -255; -5 and -7 through -12 fall through
            // to the fallback at the end.
            switch (errorCode)
            {
                case 0:
                    return "成功";
                case -1:
                    return "字段错误";
                case -2:
                    return "版本已存在";
                case -3:
                    return "对象不存在";
                case -4:
                    return "字段冲突";
                case -6:
                    return "对象无效";
                case -255:
                    return "未知错误";
            }
            return "未知错误码";
        }
    }
}
