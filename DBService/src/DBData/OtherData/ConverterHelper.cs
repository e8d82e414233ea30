/*
 * Maps database parameter objects to the BasicParam shape, copying fields one by one. Each
 * DbDefaultRangeValue becomes a ParamRangeModel with the same RangeValue and DifVersion. The list
 * method runs the single converter per item and then stamps the given block type on each result, a
 * field the single converter leaves at its default.
 */
using System.Collections.Generic;
using System.Linq;

namespace DBService.DBData.OtherData
{
    /// <summary>
    /// DB数据类型与免安装类型转换器
    /// </summary>
    public static class ConverterHelper
    {
        /// <summary>
        /// 将DBParam型的数据转换为BasicParam类型
        /// </summary>
        /// <param name="dbParam">DBParam类型</param>
        /// <returns>BasicParam类型</returns>
        public static BasicParam DBParam2BasicParam(DBParam dbParam)
        {
            // A null dbParam throws on the first field read. ParamType is not copied from the
            // source and stays 0 unless the caller sets it.
            var basicParam = new BasicParam();
            basicParam.Id = dbParam.Id;
            basicParam.AliasEn = dbParam.AliasEn;
            basicParam.AliasCn = dbParam.AliasCn;
            basicParam.Len = dbParam.Len;
            basicParam.DeleteFlag = dbParam.DeleteFlag;
            basicParam.DefaultValueEn = dbParam.DefaultValueEn;
            basicParam.DefaultValueCn = dbParam.DefaultValueCn;
            basicParam.Visible = dbParam.Visible;
            basicParam.ParamUnit = dbParam.ParamUnit;
            basicParam.ParamUnitCn = dbParam.ParamUnitCn;
            basicParam.DataUnitType = dbParam.DataUnitType;
            basicParam.Index = dbParam.Index;
            basicParam.UIindex = dbParam.UIindex;
            // RangeIxsanix and RangeCns have private setters, so they are filled with AddRange into
            // the lists BasicParam already created. Null range entries are carried over as null
            // entries.
            basicParam.RangeIxsanix.AddRange(DbRangeConvert2ParamRangeModelMulti(dbParam.RangeIxsanix));
            basicParam.RangeCns.AddRange(DbRangeConvert2ParamRangeModelMulti(dbParam.RangeCns));
            return basicParam ;
        }

        /// <summary>
        /// 将DBParam列表转换为BasicParam列表
        /// </summary>
        /// <param name="blockType">所属块名</param>
        /// <param name="dbParams">DBParam列表</param>
        /// <returns>BasicParam列表</returns>
        public static List<BasicParam> DBParam2BasicParamMulti(int blockType ,List<DBParam> dbParams )
        {
           // Results keep the input order, and a null dbParams list throws when ForEach is called.
           var results=new List<BasicParam>();

            dbParams.ForEach(x =>
            {
                var basicParam = DBParam2BasicParam(x);
                // blockType overrides ParamType on every converted item; with blockType 3, each
                // BasicParam returned has ParamType 3.
                basicParam.ParamType = blockType;
                results.Add(basicParam);
                
            });
            return results;
        }

        /// <summary>
        /// DB参数取值范围类型到免安装取值范围类型转换
        /// </summary>
        /// <param name="dbRange">DB参数取值范围类型</param>
        /// <returns>免安装取值范围类型</returns>
        private static ParamRangeModel DbRangeConvert2ParamRangeModel(DbDefaultRangeValue dbRange)
        {
            // A null entry maps to null, which is how null range entries survive into the
            // BasicParam lists.
            if (dbRange==null)
            {
                return null ;

            }
           return new ParamRangeModel(){RangeValue =  dbRange.RangeValue, DifVersion =  dbRange.DifVersion};
        }

        /// <summary>
        /// DB参数取值范围类型列表到免安装取值范围类型列表转换
        /// </summary>
        /// <param name="dbRanges">DB参数取值范围类型</param>
        /// <returns>免安装取值范围类型</returns>
        private static List<ParamRangeModel> DbRangeConvert2ParamRangeModelMulti(IEnumerable<DbDefaultRangeValue> dbRanges)
        {
            var results=new  List<ParamRangeModel>();

            // A null dbRanges sequence makes ToList throw; an empty one yields an empty list.
            dbRanges.ToList().ForEach(x =>
            {
                results.Add( DbRangeConvert2ParamRangeModel(x));
            });
            return results;
        }
       
        
    }
}
