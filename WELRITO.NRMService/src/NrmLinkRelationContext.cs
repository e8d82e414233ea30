/*
 * Connects a UI data source to a memory data source so that parameter edits pass through the
 * shared NrmLinkService and their results come back to the UI. The constructor hooks a listener
 * onto every parameter of the memory source; each edit is forwarded to the service as a one-item
 * change. When the service reports applied changes, ReactingBasicParamChangesOnUi maps them onto
 * the memory source's own parameters and tables and pushes those to the UI. Dispose undoes both
 * hooks.
 */
using System;
using System.Collections.Generic;
using WELRITO.NRMInterface;
using WELRITO.Data.BusinessData;
using DotNet.Log4Net.LogBuilder;

namespace WELRITO.NRMService
{
    public class NrmLinkRelationContext:INrmLinkRelationContext, IDisposable
    {
        public ILinkUiDataSource UiDataSource { get; private set; }
        public ILinkMemoryDataSource MemDataSource { get; private set; }

        public NrmLinkRelationContext(ILinkUiDataSource uiDataSource, ILinkMemoryDataSource memDataSource, ParamChangesHandler paramChangesHandler)
        {
            if (uiDataSource == null)
            {
                throw new ArgumentNullException("uiDataSource");
            }

            if (memDataSource == null)
            {
                throw new ArgumentNullException("memDataSource");
            }

            UiDataSource = uiDataSource;
            MemDataSource = memDataSource;
            if (paramChangesHandler != null)
            {
                // The handler is kept in _paramChangesHandler so Dispose can remove the same
                // delegate from the service's event.
                NrmLinkService.Instance.AppliedParamChangesHandler += paramChangesHandler;
                _paramChangesHandler = paramChangesHandler;
            }
            MemDataSource.AttachAllParamChanedListener(BasicParamChanedListener);
        }

        public ParamChangesHandler _paramChangesHandler;

        /// <summary>
        /// Runs only when there are affected params and args.TryHandle() succeeds; the affected
        /// params are first turned into this source's matching containers, so a changed cell
        /// reaches the UI as its whole table.
        /// </summary>
        public void ReactingBasicParamChangesOnUi(AppliedParamChangesEventArgs args)
        {
            if (args == null || args.AffectedParams == null || args.AffectedParams.Count == 0)
            {
                return;
            }

            if (!args.TryHandle())
            {
                return;
            }

            List<ParamBase> affectedParams = MemDataSource.GetAffectedParams(args.AffectedParams);
            if (affectedParams == null)
            {
                return;
            }

            UiDataSource.ReactingBasicParamChangesOnUi(affectedParams.ToArray());
        }

        public void AttachParamChanedListener(IList<ParamBase> @params)
        {
            MemDataSource.AttachParamChanedListener(@params, BasicParamChanedListener);
        }

        public void Dispose()
        {
            // Listeners are detached before the reference is cleared, because detaching reads the
            // params through MemDataSource.
            MemDataSource.DetachBasicParamChanedListener();
            MemDataSource = null;
            NrmLinkService.Instance.AppliedParamChangesHandler -= _paramChangesHandler;
            _paramChangesHandler = null;
        }

        /// <summary>
        /// If the service throws, the error is logged, the param's value is reset from a clone of
        /// the old value, and the UI is refreshed with that param.
        /// </summary>
        private void BasicParamChanedListener(ParamValueChangedEventArgs args)
        {
            try
            {
                NrmLinkService.Instance.ApplyBasicParamChanges(this, new[] { args.Param });
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("BasicParamChaned Listener Exec Error :{0}", e.Message));
                args.Param.CurrentObject = args.OldValue.Clone() as CommonObject;
                UiDataSource.ReactingBasicParamChangesOnUi(new[] { args.Param });
            }
        }

    }
}
