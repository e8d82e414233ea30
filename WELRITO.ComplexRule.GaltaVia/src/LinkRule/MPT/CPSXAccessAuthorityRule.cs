/*
 * Limits the range of a passive cell in each table row according to the row's identity cell. An
 * identity value of "0" (Province) allows 0 to 15; any other value allows 0 to 511. A value that
 * falls outside the new range is set to "0". On initialization (null args), every row and the
 * table's data template are handled. A value change is handled only when it is to the identity
 * column. AddRow handles the current row. RemoveRow reads its args as BatchAddRowArgs and handles
 * the last AddCount rows. The identity and passive columns are the Index 0 entries of the
 * initiative and passive collections.
 */
using CommonBase.BaseDefine;
using DBService.Common;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using DBService;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
		public class CPSXAccessAuthorityRule : ComlpexRuleBase
		{
				/// <summary>
				/// Identity value that selects the narrow 0 to 15 range.
				/// </summary>
				public const string Province = "0";
				/// <summary>
				/// Any identity value other than Province, including this one, selects the 0 to 511
				/// range.
				/// </summary>
				public const string Land = "1";

				public override LinkProductType GetProdcutType()
				{
						return LinkProductType.CPSX;
				}

				public override int GetLinkType()
				{
						return 8012;
				}

				protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
				{
						if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
						{
								return null;
						}

						// Null args passes this check and is treated as initialization below;
						// sources other than the three listed stop here.
						if (args != null && args.Source != UpdateSource.ChangedVale && args.Source != UpdateSource.RemoveRow && args.Source != UpdateSource.AddRow)
						{
								return null;
						}

						var initiativeValue = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
						var passivityValue = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

						int identityParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

						//初始化
						if (args == null)
						{
								//获取表格行数据
								BlockData passivityBlockDataEx = DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template);

								//获取所有行的参数
								List<RowItemParam> paramLines = passivityBlockDataEx.Table.RowParams.ToList();
								// The table's DataTemplate row receives the same range treatment
								// as the data rows.
								paramLines.Add(passivityBlockDataEx.Table.DataTemplate);

								if (paramLines == null)
								{
										return null;
								}
							  InitialSetIdentity(paramLines, relation);

								return null;

						}

						//改值
						if (args.Source == UpdateSource.ChangedVale)
						{
								//获取表格行数据
								RowValueChangedArgs rowArg = args as RowValueChangedArgs;
								if (rowArg == null)
								{
										return null;
								}

								// A change to any other column leaves ranges as they are but still
								// returns the passive parameters.
								if (rowArg.ParamId == identityParamId)
								{
									 SetIdentityRange(rowArg, rowArg.CurrentRow, relation);
								}

								return passivityParamBases;

						}
						//批量增行
						if (args.Source == UpdateSource.RemoveRow)
						{
								 //获取表格行数据
								BatchAddRowArgs rowArg = args as BatchAddRowArgs;
								if (rowArg == null)
								{
										return null;
								}

								// Added rows are taken from the end of the table: with Count 10
								// and AddCount 3, indices 9, 8 and 7 are updated.
								int count = rowArg.CurrentTable.RowParams.Count;
								for (int i = 1; i <= rowArg.AddCount; i++)
								{
										RowItemParam rowItem = rowArg.CurrentTable.RowParams[count - i];
										SetIdentityRange(rowArg, rowItem, relation);
								}

								return passivityParamBases;
						}
						//增行
						if (args.Source == UpdateSource.AddRow)
						{

							    //获取表格行数据
								AddRowArgs rowArg = args as AddRowArgs;
								if (rowArg == null)
								{
										return null;
								}

								SetIdentityRange(rowArg, rowArg.CurrentRow, relation);
								return passivityParamBases;
						}

						return passivityParamBases;
				}


				/// <summary>
				/// Applies the range to every row given, with no block check and no null check on
				/// the cells, unlike SetIdentityRange.
				/// </summary>
				private void InitialSetIdentity(List<RowItemParam> rows, ComplexLink relation)
				{
						//主叫列表
						InitiativeParam identity = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
						//pdt picnum id 
						PassivityParam passId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);


						foreach (RowItemParam row in rows)
						{
								ParamBase passIdParamBase = row.GetParamByParamId(identity.ParamId);
								//获取单元格
								ParamBase cellParamBase = row.GetParamByParamId(passId.ParamId);

								//省市
								if (passIdParamBase.Value == Province)
								{
										SetParamBaseRangeService(cellParamBase, GetRangeString(0, 15, null, null));
										continue;
								}
								else
								{
										SetParamBaseRangeService(cellParamBase, GetRangeString(0, 511, null, null));
								}
						}


				}



				/// <summary>
				/// Updates one row's passive range, but only for events raised on the initiative
				/// Index 0 block.
				/// </summary>
				private void SetIdentityRange(BaseSourceArgs rowsArgs, RowItemParam rowItem, ComplexLink relation)
				{
						if (rowsArgs == null || relation == null)
						{
								return;
						}

						if (rowsArgs.GetBlockId() != relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)
						{
								return;
						}

						InitiativeParam identity = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
						InitiativeParam initiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
						PassivityParam passivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);


						//获取参数父项
						ParamBase initParamBase = rowItem.GetParamByParamId(initiativeParam.ParamId);
						//获取child
						ParamBase pasParamBase = rowItem.GetParamByParamId(passivityParam.ParamId);
						//值.block未赋值
						if (initParamBase == null || pasParamBase == null)
						{
								return;
						}

						//省市
						if (initParamBase.Value == Province)
						{
								SetParamBaseRangeService(pasParamBase, GetRangeString(0, 15, null, null));
						}
						else
						{
								SetParamBaseRangeService(pasParamBase, GetRangeString(0, 511, null, null));
						}


						return;
				}



				private void SetParamBaseRangeService(ParamBase paramBase, string range)
				{
						if (paramBase == null || range == null)
						{
								return;
						}
						// The range is set in reset mode, which replaces the previous range.
						bool isReset = true;
						paramBase.SetRange(range, isReset);
						// With no IncreaseRangeDatas the value counts as in range; otherwise the
						// raw value is checked against the range using the param's DataUnitType.
						bool isValueInRange = paramBase.IncreaseRangeDatas == null ? true :
						paramBase.IncreaseRangeDatas.IsRamValueInRange((DBService.Common.EnumsDefine.DataUnitType)paramBase.DataUnitType, paramBase.Value);
						if (!isValueInRange)
						{
								// Zero is the fallback, and it lies inside both ranges this rule
								// sets.
								paramBase.Value = "0";
						}
				}

				/// <summary>
				/// With no UI bounds, the RAM bounds are repeated for UI: (0, 15) gives
				/// "RAM:[0,15],UI:[0,15],Step:1". The UI bounds replace them only when both are
				/// given.
				/// </summary>
				private string GetRangeString(int min, int max, string uiMin = null, string uiMax = null)
				{

						if (uiMin == null || uiMax == null)
						{
								String rangString1 = String.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, min, max);
								return rangString1;
						}
						String rangString = String.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, uiMin, uiMax);
						return rangString;
				}


		}




}
