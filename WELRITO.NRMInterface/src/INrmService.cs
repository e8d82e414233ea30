/*
 * Declares the service for parameter templates and editors. It covers initialization and language,
 * building ParamElement editors from parameters or blocks, and loading, saving and creating
 * templates and difference templates. It also links parameter changes between memory and UI,
 * imports and checks values, and handles OTAR keys.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.ParamControls;
using WELRITO.NRMInterface.OTAR;

namespace WELRITO.NRMInterface
{
	/// <summary>
	/// Callback passed to the CreateLinkRelationContext methods. It receives the memory data source
	/// and the event args, whose TryHandle lets a single handler claim the change.
	/// </summary>
	public delegate void ParamChangesHandler(ILinkMemoryDataSource dataSource, AppliedParamChangesEventArgs args);

	/// <summary>
	/// Pairs a UI data source with a memory data source. It is IDisposable, so its owner disposes
	/// it when the linked editors are finished.
	/// </summary>
	public interface INrmLinkRelationContext : IDisposable
	{
		ILinkUiDataSource UiDataSource { get; }
		ILinkMemoryDataSource MemDataSource { get; }
		void ReactingBasicParamChangesOnUi(AppliedParamChangesEventArgs args);
		void AttachParamChanedListener(IList<ParamBase> @params);
	}

	public interface INrmService
	{
		/// <summary>
		/// languageType defaults to the culture name zh-CN. SetLanguage takes the same form plus an
		/// isInit flag.
		/// </summary>
		bool Initialize(string baseDirectoryPath, string resourcePath, string languageType = "zh-CN");

		ParamElement CreateElement(ParamBase param);
		List<ParamElement> CreateElements(ICollection<ParamBase> @params);
		List<ParamElement> CreateElements(BlockData blockData);
		bool SaveTemplate(TemplateBase template);
		TemplateBase LoadTemplate(string guid, TemplateOperatePermission permission);
		TemplateBase CreateTemplate(string modelNumber, TemplateOperatePermission permission);
		ParamBase CreateParamBase(int paramId);

		bool SaveDiffTemplate(List<ParamBase> param, RadioInformation info, string filePath);

		/// <summary>
		/// Returns the parameters and hands back radio information through the out argument, which
		/// RadioInformation.Validate can check.
		/// </summary>
		List<ParamBase> LoadDiffTemplate(string filePath, out RadioInformation info);

		List<ParamBase> LoadDiffParamBase(string modelNumber, TemplateOperatePermission permission);

		List<ParamBase> LoadDiffParamBase(string modelNumber, string diffParamFilePath, TemplateOperatePermission permission);


		bool SetLanguage(string languageType, bool isInit = false);

		string GetCpsWorkSpaceDirectoryPath(CpsWorkSpaceDirectory dir);

		TemplateBase LoadTemplateFromRcdbDirectory(string rcdbDir);

		/// <summary>
		/// The three CreateLinkRelationContext variants differ only in where the parameters come
		/// from: one block, a list of blocks, or an explicit parameter list. Each variant also
		/// takes the editors, the model number and the change handler.
		/// </summary>
		INrmLinkRelationContext CreateLinkRelationContextByBlockData(ICollection<ParamElement> paramElements, BlockData blockData, string modelNumber, ParamChangesHandler paramChangesHandler);

		INrmLinkRelationContext CreateLinkRelationContextByBlockDataCollection(ICollection<ParamElement> paramElements, List<BlockData> blockDatas, string modelNumber, ParamChangesHandler paramChangesHandler);

		INrmLinkRelationContext CreateLinkRelationContextByParamCollection(ICollection<ParamElement> paramElements, List<ParamBase> paramCollection, string modelNumber, ParamChangesHandler paramChangesHandler);

		ICollection<ParamBase> ImportCpsParams(Dictionary<int, string> paramKeyPairs);

		IDictionary<int, string> CheckParamValue(IDictionary<int, string> paramKeyPairs);

		void TryAppliedLink(TemplateBase template, bool isNewTemplate = false);

		void WindowNoActivate();

		ParamsEditorModel LoadTemplateCreater(string modelNumber, TemplateBase template, bool isNewTemplate, Dictionary<string, string> attachData = null);

		TemplateBase CreateTemplateFromParamStores(string modelNumber, IList<ParamStore> paramStores);

		void DialogLoaded(IntPtr handle);
		void DialogUnLoaded(IntPtr handle);
		/// <summary>
		/// InputOTARFile returns the same OTARSourceModel list type that EncryptOTARKey takes as
		/// input, producing one OTAREncryptModel list.
		/// </summary>
		List<OTARSourceModel> InputOTARFile(string filepath, string password, List<string> radioidlist);
		List<OTAREncryptModel> EncryptOTARKey(List<OTARSourceModel> sourcelist);
	}
}
