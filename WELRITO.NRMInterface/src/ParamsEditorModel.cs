/*
 * Returned by LoadTemplateCreater: the editor view, a SaveCommand that yields a TemplateBase, and
 * a ChangeCanSave callback taking a bool.
 */
using System;
using System.Windows;
using WELRITO.Data.BusinessData;

namespace WELRITO.NRMInterface
{
	public class ParamsEditorModel
	{
		public FrameworkElement ParamEditorView { get; set; }
		public Func<TemplateBase> SaveCommand { get; set; }
		private Action<bool> _changeCanSave;
		public Action<bool> ChangeCanSave
		{
			get { return _changeCanSave; }
			set 
			{
				_changeCanSave = value;
			}
		}
	}
}
