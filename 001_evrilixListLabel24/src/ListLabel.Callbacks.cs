/*
 * Turns native notifications into .NET events. GeneralLlCallback receives a message code and an
 * lParam, then switches on the code. For most codes it copies the structure that lParam points to
 * into a managed struct with Marshal.PtrToStructure, wraps it in an event-args object and raises
 * the matching event through the protected On... invocators at the bottom. For several messages
 * the handler's changes are copied back into the same native memory with Marshal.StructureToPtr,
 * and the returned IntPtr is the answer the native caller reads. Calls share state: the help-text
 * buffer _varHelpText, the table cache for filter translation, the designer-load flags and the
 * DesignerActions list.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing.Design;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.DesignerExtensions;

namespace evrilix.ListLabel24
{
    public partial class ListLabel : Component, IDesignerFunctionEnumeration, IDesignerObjectEnumeration, IDisposable
    {
        #region Core Callback
        /// <summary>
        /// Every message returns an IntPtr to the native caller: a case either returns its own
        /// value or breaks to the shared zero at the end. Cases that cast lParam to a structure
        /// assume it points to memory with that structure's layout. Others read lParam as a plain
        /// integer through ToInt32: help, menus, viewer buttons, progress and triggered jobs.
        /// ToInt32 throws OverflowException when a 64-bit value does not fit in 32 bits.
        /// </summary>
        private IntPtr GeneralLlCallback(short nMsg, IntPtr lParam, int lUserParam)
        {
            switch (nMsg)
            {
                // Returning 1 only when a handler is attached leaves the unsubscribed case to fall
                // through to 0.
                case LlMessage.NtfyReportState:
                    if (SaveReportStateItem != null)
                    {
                        ReportStateItemEventArgs saveStateEventArgs = new ReportStateItemEventArgs(((LlNtfyReportStateItem)Marshal.PtrToStructure(lParam, typeof(LlNtfyReportStateItem))));
                        SaveReportStateItem(this, saveStateEventArgs);
                        return new IntPtr(1);
                    }
                    break;
                case LlMessage.NtfyReportStateRestore:
                    if (RestoreReportStateItem != null)
                    {
                        LlNtfyReportStateItem stateItemStruct = (LlNtfyReportStateItem)Marshal.PtrToStructure(lParam, typeof(LlNtfyReportStateItem));
                        ReportStateItemEventArgs restoreStateEventArgs = new ReportStateItemEventArgs(stateItemStruct);
                        // The struct is kept in a local, not marshalled inline as in the save
                        // case, because its stateObject pointer is needed again after the handlers
                        // run. The StateObject the handlers leave on the args is then written back
                        // through that pointer. The cast on the next statement requires
                        // StateObject to be a NativeVariantWrapper.
                        RestoreReportStateItem(this, restoreStateEventArgs);

                        ((NativeVariantWrapper)restoreStateEventArgs.StateObject).SaveValue(stateItemStruct.stateObject);
                        return new IntPtr(1);
                    }
                    break;
                // The two export notifications only inform handlers. Nothing is copied back, and
                // both fall through to return 0.
                case LlMessage.NtfyExporterPageFinished:
                    if (PageExportFinished != null)
                    {
                        LlNtfyExporterPageFinished pageExportFinishedStruct = (LlNtfyExporterPageFinished)Marshal.PtrToStructure(lParam, typeof(LlNtfyExporterPageFinished));
                        PageExportFinishedEventArgs pageExportFinishedEventArgs =
                            new PageExportFinishedEventArgs(pageExportFinishedStruct);
                        PageExportFinished(this, pageExportFinishedEventArgs);
                    }
                    break;
                case LlMessage.NtfyPageExported:
                    if (PageExported != null)
                    {
                        LlNtfyPageExported pageExportedStruct = (LlNtfyPageExported)Marshal.PtrToStructure(lParam, typeof(LlNtfyPageExported));
                        PageExportedEventArgs pageExportedEventArgs =
                            new PageExportedEventArgs(pageExportedStruct);
                        PageExported(this, pageExportedEventArgs);
                    }
                    break;
                case LlMessage.NtfyReportparametersCollected:
                    if (ReportParametersCollected != null)
                    {
                        LlNtfyReportparametersCollected parametersStruct = (LlNtfyReportparametersCollected)Marshal.PtrToStructure(lParam, typeof(LlNtfyReportparametersCollected));

                        // A zero contents stream makes the case return 3 before any handler runs,
                        // so handlers never see a missing stream.
                        if (parametersStruct.streamRPContents == IntPtr.Zero)
                        {
                            // Error   
                            return new IntPtr(3);
                        }

                        ReportParametersCollectedEventArgs reportParametersEventArgs =
                            new ReportParametersCollectedEventArgs(parametersStruct, this);
                        ReportParametersCollected(this, reportParametersEventArgs);
                        // The ReturnType enum the handler leaves is converted to its integer value
                        // and becomes the callback result.
                        return new IntPtr((int)reportParametersEventArgs.ReturnType);
                    }
                    break;
                case LlMessage.NtfyReportparametersFinish:
                    // The cast yields null when DataSource does not implement ISupportsParameters.
                    // In that case only the ReportParametersCollectionFinished subscription
                    // decides whether the structure is read.
                    ISupportsParameters parameterizedProvider = DataSource as ISupportsParameters;

                    // Unlike the collected case, this branch is also entered with no subscribers
                    // at all. That happens when the data source is parametrized and its
                    // ParameterBinder has bindings.
                    if (ReportParametersCollectionFinished != null || (parameterizedProvider != null
                        && parameterizedProvider.IsParametrized && parameterizedProvider.ParameterBinder.HasBindings))
                    {
                        LlNtfyReportparametersCollected parametersStruct = (LlNtfyReportparametersCollected)Marshal.PtrToStructure(lParam, typeof(LlNtfyReportparametersCollected));

                        // The same zero-stream rule as the collected case returns 3 before either
                        // the event or the data source is involved.
                        if (parametersStruct.streamRPContents == IntPtr.Zero)
                        {
                            // Error   
                            return new IntPtr(3);
                        }

                        ReportParametersCollectedEventArgs reportParametersEventArgs =
                            new ReportParametersCollectedEventArgs(parametersStruct, this);

                        // The null-conditional invoke is required because the branch can be
                        // entered through the data-source condition alone, with no subscribers.
                        ReportParametersCollectionFinished?.Invoke(this, reportParametersEventArgs);

                        // The condition is tested again so parameters go to the data source only
                        // when it is bound. Handlers run first, and the same args object is passed
                        // on. ReturnType is read only after PassReportParametersToDatasource has
                        // returned.
                        if (parameterizedProvider != null
                            && parameterizedProvider.IsParametrized && parameterizedProvider.ParameterBinder.HasBindings)
                        {
                            PassReportParametersToDatasource(reportParametersEventArgs, parameterizedProvider);
                        }

                        return new IntPtr((int)reportParametersEventArgs.ReturnType);
                    }
                    break;

                case LlMessage.NtfyNotifyFrameHandle:
                    if (NotifyFrameHandle != null)
                    {
                        // The raw lParam is handed to the args as is; no structure is marshalled
                        // for this message.
                        NotifyFrameHandleEventArgs frameHandleEventArgs = new NotifyFrameHandleEventArgs(lParam);
                        NotifyFrameHandle(this, frameHandleEventArgs);
                    }
                    break;
                case LlMessage.NtfyDrawTableLine:
                    if (DrawTableLine != null)
                    {
                        // The draw args for table lines, table fields, pages and projects are
                        // built inside using blocks. Each is disposed as soon as its invocator
                        // returns, so handlers must finish with them during the event.
                        // Core.NeedsScalingInCallback is passed to each constructor.
                        using (DrawTableLineEventArgs drawTableLineEventArgs = new DrawTableLineEventArgs((LlTableLine)Marshal.PtrToStructure(lParam, typeof(LlTableLine)), Core.NeedsScalingInCallback))
                        {
                            OnDrawTableLine(drawTableLineEventArgs);
                        }
                    }
                    break;
                case LlMessage.NtfyDrawTableField:
                    if (DrawTableField != null)
                    {
                        using (DrawTableFieldEventArgs drawTableFieldEventArgs = new DrawTableFieldEventArgs((LlTableField)Marshal.PtrToStructure(lParam, typeof(LlTableField)), Core.NeedsScalingInCallback))
                        {
                            OnDrawTableField(drawTableFieldEventArgs);
                        }
                    }
                    break;
                case LlMessage.NtfyEvaluate:
                    if (Evaluate != null)
                    {
                        EvaluateEventArgs evaluateEventArgs = new EvaluateEventArgs((LlExtFct)Marshal.PtrToStructure(lParam, typeof(LlExtFct)));
                        OnEvaluate(evaluateEventArgs);
                        // The handler's result travels back only through CallbackData, which
                        // overwrites the native LlExtFct structure. Passing false for fDeleteOld
                        // means the old native contents are not freed before being overwritten.
                        // The case then returns the final 0.
                        Marshal.StructureToPtr(evaluateEventArgs.CallbackData, lParam, false);
                    }
                    break;
                case LlMessage.NtfyDrawObject:
                    if (DrawObject != null)
                    {
                        using (DrawObjectEventArgs drawObjectEventArgs = new DrawObjectEventArgs((LlObject)Marshal.PtrToStructure(lParam, typeof(LlObject)), Core.NeedsScalingInCallback))
                        {
                            OnDrawObject(drawObjectEventArgs);

                            // HideObject maps to 1, anything else to 0. CallbackData is written
                            // back before the return, inside the using block, while the args are
                            // still undisposed.
                            int retVal = (drawObjectEventArgs.HideObject) ? 1 : 0;
                            Marshal.StructureToPtr(drawObjectEventArgs.CallbackData, lParam, false);
                            return new IntPtr(retVal);
                        }
                    }
                    break;

                case LlMessage.NtfyDrawPage:
                    if (DrawPage != null)
                    {
                        using (DrawPageEventArgs drawPageEventArgs = new DrawPageEventArgs((LlPage)Marshal.PtrToStructure(lParam, typeof(LlPage)), Core.NeedsScalingInCallback))
                        {
                            OnDrawPage(drawPageEventArgs);
                        }
                    }
                    break;

                case LlMessage.NtfyDrawProject:
                    if (DrawProject != null)
                    {
                        LlProjectStruct projectStruct = (LlProjectStruct)Marshal.PtrToStructure(lParam, typeof(LlProjectStruct));
                        using (DrawProjectEventArgs drawProjectEventArgs = new DrawProjectEventArgs(projectStruct, Core.NeedsScalingInCallback))
                        {
                            OnDrawProject(drawProjectEventArgs);
                        }
                    }
                    break;

                case LlMessage.NtfyDesignerHelp:
                    if (ShowHelp != null)
                    {
                        // A DesignerWindow is created for the handler and disposed when the block
                        // ends. The window object in the args is therefore valid only for the
                        // duration of the event.
                        using (DesignerWindow window = new DesignerWindow())
                        {
                            // The help type comes from GetHIWORD of the 32-bit lParam and the
                            // second argument from GetLOWORD of the same value.
                            ShowHelpEventArgs showHelpEventArgs = new ShowHelpEventArgs((LlHelpType)GetHIWORD(lParam.ToInt32()),
                                GetLOWORD(lParam.ToInt32()), window);
                            OnShowHelp(showHelpEventArgs);
                            // IsProcessed maps to 1, otherwise 0; that answer is returned while
                            // the window is still in scope.
                            return showHelpEventArgs.IsProcessed ? new IntPtr(1) : new IntPtr(0);
                        }
                    }
                    break;

                case LlMessage.NtfyDesignerEnableMenu:
                    if (EnableMenu != null)
                    {
                        using (DesignerWindow window = new DesignerWindow())
                        {
                            // Menu enabling and menu modification pass the raw lParam and a fresh
                            // window. Neither returns a specific value, so both fall through to 0.
                            OnEnableMenu(new EnableMenuEventArgs(lParam, window));
                        }
                    }
                    break;

                case LlMessage.NtfyDesignerModifyMenu:
                    if (ModifyMenu != null)
                    {
                        using (DesignerWindow window = new DesignerWindow())
                        {
                            OnModifyMenu(new ModifyMenuEventArgs(lParam, window));
                        }
                    }

                    break;

                case LlMessage.NtfyDesignerMenu:
                    // Registered DesignerActions are searched first. The first action whose MenuId
                    // equals lParam runs and the message returns 1, so SelectMenu is raised only
                    // for IDs no action claims. Example: with actions of MenuId 5 and 7, lParam 7
                    // runs the second action. lParam 9 goes to SelectMenu, or returns 0 when that
                    // event has no subscriber.
                    foreach (DesignerAction action in DesignerActions)
                    {
                        if (action.MenuId == lParam.ToInt32())
                        {
                            action.OnExecuteAction(new EventArgs());
                            return new IntPtr(1);
                        }
                    }
                    if (SelectMenu != null)
                    {
                        using (DesignerWindow window = new DesignerWindow())
                        {
                            SelectMenuEventArgs selectMenuEventArgs = new SelectMenuEventArgs(lParam.ToInt32(), window);
                            OnSelectMenu(selectMenuEventArgs);
                            return selectMenuEventArgs.IsProcessed ? new IntPtr(1) : new IntPtr(0);
                        }
                    }

                    break;

                case LlMessage.NtfyViewerButtonState:
                    if (ViewerButtonState != null)
                    {
                        using (ViewerWindow window = new ViewerWindow())
                        {
                            // The first constructor argument comes from GetHIWORD and the state
                            // from GetLOWORD. Whatever State the handler leaves is returned as its
                            // integer value.
                            ViewerButtonStateEventArgs ViewerButtonStateEventArgs = new ViewerButtonStateEventArgs(GetHIWORD(lParam.ToInt32()), (LlViewerButtonState)GetLOWORD(lParam.ToInt32()), window);
                            OnViewerButtonState(ViewerButtonStateEventArgs);
                            return new IntPtr((int)(ViewerButtonStateEventArgs.State));
                        }
                    }
                    break;

                case LlMessage.NtfyViewerButtonClicked:
                    if (ViewerButtonClicked != null)
                    {
                        using (ViewerWindow window = new ViewerWindow())
                        {
                            // Unlike help and button state, the whole lParam is passed as one int
                            // without splitting it into halves; IsProcessed maps to 1.
                            ViewerButtonClickedEventArgs ViewerButtonClickedEventArgs = new ViewerButtonClickedEventArgs(lParam.ToInt32(), window);
                            OnViewerButtonClicked(ViewerButtonClickedEventArgs);
                            return ViewerButtonClickedEventArgs.IsProcessed ? new IntPtr(1) : new IntPtr(0);
                        }
                    }
                    break;

                case LlMessage.NtfyExpressionError:
                    if (ExpressionError != null)
                    {
                        // Expression errors are reported only: nothing is written back, and the
                        // case returns 0.
                        NtfyExprErrorEx exprErrorEx = (NtfyExprErrorEx)Marshal.PtrToStructure(lParam, typeof(NtfyExprErrorEx));
                        ExpressionErrorEventArgs expressionErrorEventArgs = new ExpressionErrorEventArgs(exprErrorEx);
                        OnExpressionError(expressionErrorEventArgs);
                    }
                    break;

                case LlMessage.NtfyVariableHelpText:
                    if (VariableHelpText != null)
                    {
                        // lParam points to a UTF-16 string, read with PtrToStringUni. The
                        // handler's HelpText is returned as a newly allocated COM buffer.
                        VariableHelpTextEventArgs varHelpEventArgs = new VariableHelpTextEventArgs(Marshal.PtrToStringUni(lParam));
                        OnVariableHelpText(varHelpEventArgs);

                        // clear earlier mem alloc
                        if (_varHelpText != IntPtr.Zero)
                        {
                            // _varHelpText holds the buffer returned on the previous request.
                            // Freeing it just before the next allocation keeps at most one such
                            // buffer alive. The pointer is stored in a field, not a local, because
                            // the memory must still exist after this method returns.
                            Marshal.FreeCoTaskMem(_varHelpText);
                        }

                        // allocate mem from the COM memory pool 
                        _varHelpText = Marshal.StringToCoTaskMemUni(varHelpEventArgs.HelpText);

                        // and return string to parent application (will be copied)
                        return _varHelpText;

                    }
                    break;

                case LlMessage.NtfyFailsFilter:
                    if (FailsFilter != null)
                    {
                        // Only an empty EventArgs is passed; the message carries no data to the
                        // handler and returns 0.
                        OnFailsFilter(new EventArgs());
                    }
                    break;

                case LlMessage.NtfyMeter:
                    if (InfoMeter != null)
                    {
                        // The meter args are disposed as soon as OnInfoMeter returns.
                        using (InfoMeterEventArgs InfoMeterEventArgs = new InfoMeterEventArgs((LlMeterInfo)Marshal.PtrToStructure(lParam, typeof(LlMeterInfo))))
                        {
                            OnInfoMeter(InfoMeterEventArgs);
                        }
                    }
                    break;

                case LlMessage.NtfyReplace:
                    // This message has no subscriber check: the args are built every time. They
                    // are passed to Core.CurrentlySearchedDomProject when one is set. When none is
                    // set, OnReplace is skipped and the Action value the args start with is
                    // returned.
                    using (evrilix.ListLabel24.Dom.ReplaceEventArgs replaceEventArgs = new evrilix.ListLabel24.Dom.ReplaceEventArgs((evrilix.ListLabel24.Dom.LlFindAndReplace)Marshal.PtrToStructure(lParam, typeof(evrilix.ListLabel24.Dom.LlFindAndReplace))))
                    {
                        Core.CurrentlySearchedDomProject?.OnReplace(this, replaceEventArgs);
                        return new IntPtr((int)replaceEventArgs.Action);
                    }

                case LlMessage.NtfyHostPrinter:
                    if (HostPrinter != null)
                    {
                        HostPrinterEventArgs hostPrinterEventArgs = new HostPrinterEventArgs((LlPrinter)Marshal.PtrToStructure(lParam, typeof(LlPrinter)));
                        OnHostPrinter(hostPrinterEventArgs);
                        Marshal.StructureToPtr(hostPrinterEventArgs.CallbackData, lParam, false);
                        // Like the DC-properties cases below, CallbackData is copied back over the
                        // LlPrinter structure. Unlike them, the handler also chooses the return
                        // value through ResultValue.
                        return new IntPtr(hostPrinterEventArgs.ResultValue);
                    }
                    break;

                case LlMessage.NtfyChangeDCPropertiesCreate:
                    if (ChangeDCPropertiesCreate != null)
                    {
                        // The three DC-properties messages share one pattern: copy the LlPrinter
                        // structure in, raise the event, copy CallbackData back, then fall through
                        // to 0.
                        ChangeDCPropertiesCreateEventArgs changeDCPropertiesCreateEventArgs = new ChangeDCPropertiesCreateEventArgs((LlPrinter)Marshal.PtrToStructure(lParam, typeof(LlPrinter)));
                        OnChangeDCPropertiesCreate(changeDCPropertiesCreateEventArgs);
                        Marshal.StructureToPtr(changeDCPropertiesCreateEventArgs.CallbackData, lParam, false);
                    }
                    break;

                case LlMessage.NtfyChangeDCPropertiesDoc:
                    if (ChangeDCPropertiesDoc != null)
                    {
                        ChangeDCPropertiesDocEventArgs changeDCPropertiesDocEventArgs = new ChangeDCPropertiesDocEventArgs((LlPrinter)Marshal.PtrToStructure(lParam, typeof(LlPrinter)));
                        OnChangeDCPropertiesDoc(changeDCPropertiesDocEventArgs);
                        Marshal.StructureToPtr(changeDCPropertiesDocEventArgs.CallbackData, lParam, false);
                    }
                    break;

                case LlMessage.NtfyChangeDCPropertiesPage:
                    if (ChangeDCPropertiesPage != null)
                    {
                        ChangeDCPropertiesPageEventArgs changeDCPropertiesPageEventArgs = new ChangeDCPropertiesPageEventArgs((LlPrinter)Marshal.PtrToStructure(lParam, typeof(LlPrinter)));
                        OnChangeDCPropertiesPage(changeDCPropertiesPageEventArgs);
                        Marshal.StructureToPtr(changeDCPropertiesPageEventArgs.CallbackData, lParam, false);
                    }
                    break;

                case LlMessage.NtfyPrintJobInfo:
                    if (PrintJobInfo != null)
                    {
                        // Print-job information is passed to handlers only; nothing is copied
                        // back.
                        PrintJobInfoEventArgs PrintJobInfoEventArgs = new PrintJobInfoEventArgs(((LlPrintJobInfo)Marshal.PtrToStructure(lParam, typeof(LlPrintJobInfo))));
                        OnPrintJobInfo(PrintJobInfoEventArgs);
                    }
                    break;

                case LlMessage.NtfySaveFilename:
                    if (SaveFilename != null)
                    {
                        // The file name is read from lParam as a UTF-16 string. Nothing from the
                        // args is copied back or returned.
                        OnSaveFilename(new SaveFilenameEventArgs(Marshal.PtrToStringUni(lParam), true));
                    }
                    break;

                case LlMessage.NtfyModifyMetafile:
                    // OnModifyMetafile is called with no subscriber check here, passing lParam
                    // unchanged.
                    OnModifyMetafile(new ModifyMetafileEventArgs(lParam));
                    break;


                case LlMessage.NtfyMetafilePage:
                    if (NotifyMetafilePage != null)
                    {
                        // The EMF handle structure is marshalled only when NotifyMetafilePage has
                        // subscribers; the case returns 0 either way.
                        OnNotifyMetafilePage(new NotifyEmfPageEventArgs((LlNtfyEMFHandle)Marshal.PtrToStructure(lParam, typeof(LlNtfyEMFHandle))));
                    }

                    break;

                case LlMessage.NtfyDelayedValue:
                    if (DelayedValue != null)
                    {
                        DelayedValueEventArgs DelayedValueEventArgs = new DelayedValueEventArgs((LlDelayedValue)Marshal.PtrToStructure(lParam, typeof(LlDelayedValue)));
                        OnDelayedValue(DelayedValueEventArgs);
                        // The DelayedValue the handler leaves is written back over the native
                        // structure. The case returns 1 whether or not a handler exists.
                        Marshal.StructureToPtr(DelayedValueEventArgs.DelayedValue, lParam, false);
                    }
                    return new IntPtr(1);

                case LlMessage.NtfyDesignerProjectLoad:


                    // Only a zero lParam triggers the load bookkeeping; any other value skips it
                    // and returns 0.
                    if (lParam.ToInt32() == 0)
                    {
                        _hasCompletedDesignerProjectLoad = true;

                        // The refresh flag is cleared before CheckForChangedDatasourceParameters
                        // runs, so the check starts from a reset flag for the newly loaded
                        // project. ProjectLoaded is raised last, after both flags have been
                        // updated.
                        _hasRefreshedReportParameters = false;
                        CheckForChangedDatasourceParameters();

                        ProjectLoaded?.Invoke(this, new EventArgs());
                    }

                    break;

                case LlMessage.NtfyDesignerActionState:
                    {
                        // The action ID is the high 16 bits of lParam: masking with 0xffff0000 and
                        // shifting right by 16 turns 0x00050002 into 5. The low half is not used
                        // in this case.
                        int action = (int)((lParam.ToInt32() & 0xffff0000) >> 16);

                        foreach (DesignerAction designerAction in DesignerActions)
                        {
                            if (action == designerAction.MenuId)
                            {
                                // Each matching action starts from Enabled and may change it in
                                // OnGetActionState. The first match decides the result. An ID that
                                // matches no action returns 1.
                                GetActionStateEventArgs ea = new GetActionStateEventArgs(LlActionState.Enabled);

                                designerAction.OnGetActionState(ea);
                                return new IntPtr((int)ea.ActionState);
                            }
                        }
                        return new IntPtr(1);
                    }

                case LlMessage.NtfyDesignerPrintJob:
                    if (DesignerPrintJob != null)
                    {
                        DesignerPrintJobEventArgs designerPrintJobEventArgs = new DesignerPrintJobEventArgs((LlDesignerPrintJobInfo)Marshal.PtrToStructure(lParam, typeof(LlDesignerPrintJobInfo)));
                        OnDesignerPrintJob(designerPrintJobEventArgs);
                        // Whatever ReturnValue the handler sets is returned; with no subscriber
                        // the case falls through to 0.
                        return new IntPtr(designerPrintJobEventArgs.ReturnValue);
                    }
                    break;

                case LlMessage.NtfyDrilldownJob:
                    // DrilldownJob is raised without a subscriber check, so the structure is
                    // always marshalled. Whatever ReturnValue the args hold after OnDrilldownJob
                    // is always returned.
                    DrilldownJobEventArgs drilldownJobEventArgs = new DrilldownJobEventArgs((LlDrilldownJobInfo)Marshal.PtrToStructure(lParam, typeof(LlDrilldownJobInfo)));
                    OnDrilldownJob(drilldownJobEventArgs);
                    return new IntPtr(drilldownJobEventArgs.ReturnValue);

                case LlMessage.NtfyQueryDrilldownDenied:
                    // Answered directly from Core.IsDrilldownDenied, with no event: 1 when denied,
                    // 0 otherwise.
                    return new IntPtr(Core.IsDrilldownDenied ? 1 : 0);

                case LlMessage.NtfyInplaceDesignerClosed:
                    // Teardown order: the designer-action call, RemoveLLXBase, the handler removal
                    // and the three option resets all run before OnInplaceDesignerClosed, so
                    // subscribers see the reset state. Removing AutoDesignerPrintJobHandler has no
                    // effect if it was never subscribed.
                    Core.LlDesignerAddAction(0, 0, string.Empty, string.Empty, string.Empty, 0, IntPtr.Zero);
                    RemoveLLXBase(true);
                    DesignerPrintJob -= AutoDesignerPrintJobHandler;
                    Core.LlSetOption(LlOption.DesignerPreviewParameter, 0);
                    Core.LlSetOption(LlOption.DesignerExportParameter, 0);
                    Core.LlSetOption(172, 0);

                    OnInplaceDesignerClosed(new EventArgs());
                    break;

                case LlMessage.NtfyExpressionToHostExpression:
                    {
                        // Translates one part of a report filter expression into the data
                        // provider's own syntax. Every exit that cannot translate returns 0: no
                        // provider, a DbConnectionDataProvider without SupportsAdvancedFiltering,
                        // a table that cannot be found, or a table that does not implement
                        // IAdvancedFiltering.
                        var prov = GetDataProvider();
                        if (prov is null)
                            return new IntPtr(0);
                        if (prov is DataProviders.DbConnectionDataProvider && !(prov as DataProviders.DbConnectionDataProvider).SupportsAdvancedFiltering)
                            return new IntPtr(0);

                        LlExpressionToHostExpression exprStruct = (LlExpressionToHostExpression)Marshal.PtrToStructure(lParam, typeof(LlExpressionToHostExpression));

                        ITable tab = null;
                        // Tables are looked up once per name and kept in
                        // _tableCacheForTranslateFilterSyntax. A null lookup result is cached too,
                        // so a missing table is not requested from the provider again for later
                        // expression parts.
                        if (!_tableCacheForTranslateFilterSyntax.TryGetValue(exprStruct.TableName, out tab))
                        {
                            tab = prov.GetTable(exprStruct.TableName);
                            _tableCacheForTranslateFilterSyntax.Add(exprStruct.TableName, tab);
                        }

                        if (tab == null)
                            return new IntPtr(0);
                        if (!(tab is IAdvancedFiltering))
                            return new IntPtr(0);

                        try
                        {
                            var advProvider = tab as IAdvancedFiltering;
                            // Each VARIANT pointer in the native structure is wrapped so its value
                            // can be read or assigned as an object. args always has four entries,
                            // and exprStruct.ArgumentCount is passed to the provider alongside it
                            // unchanged.
                            var nvName = new NativeVariantWrapper(exprStruct.Name);
                            var nvResult = new NativeVariantWrapper(exprStruct.Result);
                            var nvArg1 = new NativeVariantWrapper(exprStruct.Argument1);
                            var nvArg2 = new NativeVariantWrapper(exprStruct.Argument2);
                            var nvArg3 = new NativeVariantWrapper(exprStruct.Argument3);
                            var nvArg4 = new NativeVariantWrapper(exprStruct.Argument4);

                            var args = new object[] { nvArg1.Object, nvArg2.Object, nvArg3.Object, nvArg4.Object };

                            var nameObject = nvName.Object;
                            // An integer name is shifted by _translatedValueOffset before
                            // translation. With an offset of 100, index 3 reaches the provider as
                            // 103. Non-integer names pass through unchanged.
                            if (nameObject is int index)
                                nameObject = index + _translatedValueOffset;
                            // The name is passed by ref, and the value the provider leaves in it
                            // is stored back into the name wrapper together with the translated
                            // result.
                            nvResult.Object = advProvider.TranslateFilterSyntax((LlExpressionPart)exprStruct.Part, ref nameObject, exprStruct.ArgumentCount, args);
                            nvName.Object = nameObject;

                            // The name and result wrappers are disposed after their Object values
                            // are assigned, the same set-then-dispose order used for the export
                            // file name further down.
                            nvName.Dispose();
                            nvResult.Dispose();

                            return new IntPtr(1);
                        }
                        catch (Exception ex)
                        {
                            // Any exception from the wrappers or the provider is logged and turned
                            // into 0, so it does not propagate back into the native caller.
                            LoggingHelper.LogExceptionDetails(ex, Logger);
                            return new IntPtr(0);
                        }
                    }

                case LlMessage.NtfyHyperlinkClicked:
                    if (HandleHyperlinkAction != null)
                    {
                        HyperLinkClickedEventArgs eventArgs = new HyperLinkClickedEventArgs((LlHyperLinkClicked)Marshal.PtrToStructure(lParam, typeof(LlHyperLinkClicked)));

                        OnHandleHyperlinkAction(eventArgs);
                        eventArgs.Dispose();

                        // The handler's CallbackData is copied back into the LlHyperLinkClicked
                        // structure, and its ReturnValue becomes the result.
                        Marshal.StructureToPtr(eventArgs.CallbackData, lParam, false);
                        return new IntPtr(eventArgs.ReturnValue);
                    }
                    break;

                case LlMessage.NtfyViewerPrintStart:
                    if (ViewerPrint != null)
                    {
                        // The three viewer-print messages differ only in the LlViewerPrintEvent
                        // passed (Start, Page, End). Each reads a ViewerPrintCallbackData
                        // structure and falls through to 0.
                        ViewerPrintEventArgs viewerPrintEventArgs = new ViewerPrintEventArgs((ViewerPrintCallbackData)Marshal.PtrToStructure(lParam, typeof(ViewerPrintCallbackData)), LlViewerPrintEvent.Start);
                        OnViewerPrint(viewerPrintEventArgs);
                    }
                    break;

                case LlMessage.NtfyViewerPrintPage:
                    if (ViewerPrint != null)
                    {
                        ViewerPrintEventArgs viewerPrintEventArgs = new ViewerPrintEventArgs((ViewerPrintCallbackData)Marshal.PtrToStructure(lParam, typeof(ViewerPrintCallbackData)), LlViewerPrintEvent.Page);
                        OnViewerPrint(viewerPrintEventArgs);
                    }
                    break;

                case LlMessage.NtfyViewerPrintEnd:
                    if (ViewerPrint != null)
                    {
                        ViewerPrintEventArgs viewerPrintEventArgs = new ViewerPrintEventArgs((ViewerPrintCallbackData)Marshal.PtrToStructure(lParam, typeof(ViewerPrintCallbackData)), LlViewerPrintEvent.End);
                        OnViewerPrint(viewerPrintEventArgs);
                    }
                    break;

                case LlMessage.NtfyProgress:
                    // Progress is reported only when DataBindingMode compares at or above Bound,
                    // and OnNotifyProgress also requires OpenDesigners to be 0. lParam is read as
                    // a number, not a pointer, and negative values are ignored. The case always
                    // returns 0.
                    if (DataBindingMode >= DataBindingMode.Bound)
                    {
                        if (NotifyProgress != null)
                        {
                            string text = string.Empty;

                            if (lParam.ToInt32() >= 0)
                            {
                                // text starts empty and is passed by ref to the args constructor;
                                // its value afterwards is not used here.
                                NotifyProgressEventArgs eargs = new NotifyProgressEventArgs(ref text, lParam.ToInt32(), NotifyProgressEventType.PrintProgress);
                                OnNotifyProgress(eargs);
                            }
                        }
                    }
                    return new IntPtr(0);

                case LlMessage.NtfyTriggeredJob:
                    if (TriggeredJobInUIThread != null)
                    {
                        // The job value from lParam is handed to the handler; the result is always
                        // 0.
                        TriggeredJobInUIThreadEventArgs eargs = new TriggeredJobInUIThreadEventArgs(lParam.ToInt32());

                        OnTriggeredJobInUIThread(eargs);
                    }
                    return new IntPtr(0);

                case LlMessage.NtfyQueryFilenameForExportJob:
                    if (QueryFileNameForExportJob != null)
                    {
                        // lParam points to a VARIANT holding the proposed file name. The handler's
                        // FileName is written into it before the wrapper is disposed, and 1 is
                        // returned. With no subscriber the variant is untouched and 0 is returned.
                        NativeVariantWrapper filename = new NativeVariantWrapper(lParam);

                        QueryFileNameForExportJobEventArgs e = new QueryFileNameForExportJobEventArgs(filename.Object.ToString());
                        OnQueryFileNameForExportJob(e);
                        filename.Object = e.FileName;
                        filename.Dispose();
                        return new IntPtr(1);
                    }
                    else
                    {
                        return new IntPtr(0);
                    }

                case LlMessage.NtfyQueryObjectLoadAllowed:
                    if (QueryObjectLoadAllowed != null)
                    {
                        // The args receive the raw pointer; SuppressLoading maps to 1, otherwise
                        // the case returns 0.
                        QueryObjectLoadAllowedEventArgs eargs = new QueryObjectLoadAllowedEventArgs(lParam);

                        QueryObjectLoadAllowed(this, eargs);
                        return new IntPtr(eargs.SuppressLoading ? 1 : 0);
                    }
                    break;

                case LlMessage.NtfyQueryFilenameReplacement:
                    if (QueryFileNameReplacement != null)
                    {
                        QueryFileNameReplacementEventArgs eargs = new QueryFileNameReplacementEventArgs(lParam);

                        // A handler's changes count only when HasModifiedFilepathOrRepositoryId is
                        // true. Otherwise the case falls through to 0 even with a subscriber
                        // attached.
                        QueryFileNameReplacement(this, eargs);

                        // Success
                        if (eargs.HasModifiedFilepathOrRepositoryId)
                        {
                            return new IntPtr(1);
                        }
                    }
                    break;

                case LlMessage.NtfyBeforeProjectImport:
                    if (BeforeProjectImport != null)
                    {
                        LlNtfyHostImport importStruct = (LlNtfyHostImport)Marshal.PtrToStructure(lParam, typeof(LlNtfyHostImport));

                        BeforeProjectImportEventArgs eargs = new BeforeProjectImportEventArgs(importStruct);

                        // Results are checked in priority order: CancelImport returns 2 even if a
                        // path was also set. A non-empty FilepathForImport returns 1. Null, empty
                        // or no change returns 0.
                        BeforeProjectImport(this, eargs);

                        // Cancel import
                        if (eargs.CancelImport)
                        {
                            return new IntPtr(2);
                        }

                        // Use callback data
                        else if (!string.IsNullOrEmpty(eargs.FilepathForImport))
                        {
                            // The path is written as a VARIANT at the address in
                            // importStruct.ItemPath. The whole struct is then copied back over
                            // lParam so the native side reads the updated structure.
                            Marshal.GetNativeVariantForObject(eargs.FilepathForImport, importStruct.ItemPath);
                            Marshal.StructureToPtr(importStruct, lParam, false);
                            return new IntPtr(1);
                        }
                        // Defaults
                        return new IntPtr(0);
                    }
                    break;

                case LlMessage.NtfyViewerActionResult:
                    if (ViewerActionResult != null)
                    {
                        // The viewer action result is passed to handlers only; nothing is copied
                        // back.
                        ViewerActionResultEventArgs eargs = new ViewerActionResultEventArgs((LsNtfyAction)Marshal.PtrToStructure(lParam, typeof(LsNtfyAction)));

                        OnViewerActionResult(eargs);
                    }
                    break;


            }
            // Fallback for unhandled message codes and for every case that breaks, usually because
            // no handler is attached or a condition was not met.
            return new IntPtr(0);
        }
        #endregion Core Callback

        #region Event Invocator
        /// <summary>
        /// Raises the <see cref="DefineVariables"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DefineElementsEventArgs"/> that contains the event data.</param>
        protected virtual void OnDefineVariables(DefineElementsEventArgs e)
        {
            // DefineVariables, DefineFields and DefinePrintOptions are not raised from
            // GeneralLlCallback. These invocators are the virtual point where subclasses can run
            // code around the event.
            if (DefineVariables != null)
            {
                DefineVariables(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="DefineFields"/> event.
        /// </summary>
        /// <param name="e">An <see cref="DefineElementsEventArgs"/> that contains the event data.</param>
        protected virtual void OnDefineFields(DefineElementsEventArgs e)
        {
            if (DefineFields != null)
            {
                DefineFields(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="DefinePrintOptions"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnDefinePrintOptions(EventArgs e)
        {
            if (DefinePrintOptions != null)
            {
                DefinePrintOptions(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="FailsFilter"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnFailsFilter(EventArgs e)
        {
            // GeneralLlCallback already tests FailsFilter before calling. Repeating the check here
            // lets the invocator also work when called without that guard.
            if (FailsFilter != null)
            {
                FailsFilter(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ShowHelp"/> event.
        /// </summary>
        /// <param name="e">An <see cref="ShowHelpEventArgs"/> that contains the event data.</param>
        protected virtual void OnShowHelp(ShowHelpEventArgs e)
        {
            // An override runs while the DesignerWindow in the args is still undisposed. The
            // IsProcessed value it leaves decides whether the callback returns 1 or 0.
            if (ShowHelp != null)
            {
                ShowHelp(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="EnableMenu"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EnableMenuEventArgs"/> that contains the event data.</param>
        protected virtual void OnEnableMenu(EnableMenuEventArgs e)
        {
            if (EnableMenu != null)
            {
                EnableMenu(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ModifyMenu"/> event.
        /// </summary>
        /// <param name="e">An <see cref="ModifyMenuEventArgs"/> that contains the event data.</param>
        protected virtual void OnModifyMenu(ModifyMenuEventArgs e)
        {
            if (ModifyMenu != null)
            {
                ModifyMenu(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="SelectMenu"/> event.
        /// </summary>
        /// <param name="e">An <see cref="SelectMenuEventArgs"/> that contains the event data.</param>
        protected virtual void OnSelectMenu(SelectMenuEventArgs e)
        {
            if (SelectMenu != null)
            {
                SelectMenu(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ViewerButtonState"/> event.
        /// </summary>
        /// <param name="e">An <see cref="ViewerButtonStateEventArgs"/> that contains the event data.</param>
        protected virtual void OnViewerButtonState(ViewerButtonStateEventArgs e)
        {
            // The State left on the args after this returns is what GeneralLlCallback sends back
            // as the button state.
            if (ViewerButtonState != null)
            {
                ViewerButtonState(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ViewerButtonClicked"/> event.
        /// </summary>
        /// <param name="e">An <see cref="ViewerButtonClickedEventArgs"/> that contains the event data.</param>
        protected virtual void OnViewerButtonClicked(ViewerButtonClickedEventArgs e)
        {
            if (ViewerButtonClicked != null)
            {
                ViewerButtonClicked(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="VariableHelpText"/> event.
        /// </summary>
        /// <param name="e">The <see cref="VariableHelpTextEventArgs"/> instance containing the event data.</param>
        protected virtual void OnVariableHelpText(VariableHelpTextEventArgs e)
        {
            // HelpText set here is copied into a COM buffer by the caller after this returns.
            if (VariableHelpText != null)
            {
                VariableHelpText(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ExpressionError"/> event.
        /// </summary>
        /// <param name="e">A <see cref="ExpressionErrorEventArgs"/> that contains the event data.</param>
        protected virtual void OnExpressionError(ExpressionErrorEventArgs e)
        {
            if (ExpressionError != null)
            {
                ExpressionError(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="Evaluate"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EvaluateEventArgs"/> that contains the event data.</param>
        protected virtual void OnEvaluate(EvaluateEventArgs e)
        {
            // Whatever handlers set on CallbackData here is written back to native memory by the
            // caller right after this returns.
            if (Evaluate != null)
            {
                Evaluate(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ChangeDCPropertiesCreate"/> event.
        /// </summary>
        /// <param name="e">An <see cref="ChangeDCPropertiesCreateEventArgs"/> that contains the event data.</param>
        protected virtual void OnChangeDCPropertiesCreate(ChangeDCPropertiesCreateEventArgs e)
        {
            if (ChangeDCPropertiesCreate != null)
            {
                ChangeDCPropertiesCreate(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ChangeDCPropertiesPage"/> event.
        /// </summary>
        /// <param name="e">An <see cref="ChangeDCPropertiesPageEventArgs"/> that contains the event data.</param>
        protected virtual void OnChangeDCPropertiesPage(ChangeDCPropertiesPageEventArgs e)
        {
            if (ChangeDCPropertiesPage != null)
            {
                ChangeDCPropertiesPage(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ChangeDCPropertiesDoc"/> event.
        /// </summary>
        /// <param name="e">An <see cref="ChangeDCPropertiesDocEventArgs"/> that contains the event data.</param>
        protected virtual void OnChangeDCPropertiesDoc(ChangeDCPropertiesDocEventArgs e)
        {
            if (ChangeDCPropertiesDoc != null)
            {
                ChangeDCPropertiesDoc(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="InfoMeter"/> event.
        /// </summary>
        /// <param name="e">An <see cref="InfoMeterEventArgs"/> that contains the event data.</param>
        protected virtual void OnInfoMeter(InfoMeterEventArgs e)
        {
            if (InfoMeter != null)
            {
                InfoMeter(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="PrintJobInfo"/> event.
        /// </summary>
        /// <param name="e">An <see cref="PrintJobInfoEventArgs"/> that contains the event data.</param>
        protected virtual void OnPrintJobInfo(PrintJobInfoEventArgs e)
        {
            if (PrintJobInfo != null)
            {
                PrintJobInfo(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="DrawTableLine"/> event.
        /// </summary>
        /// <param name="e">An <see cref="DrawTableLineEventArgs"/> that contains the event data.</param>
        protected virtual void OnDrawTableLine(DrawTableLineEventArgs e)
        {
            // Handlers run inside the caller's using block, so the args are disposed right after
            // this method returns.
            if (DrawTableLine != null)
            {
                DrawTableLine(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="DrawTableField"/> event.
        /// </summary>
        /// <param name="e">An <see cref="DrawTableFieldEventArgs"/> that contains the event data.</param>
        protected virtual void OnDrawTableField(DrawTableFieldEventArgs e)
        {
            if (DrawTableField != null)
            {
                DrawTableField(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="DrawProject"/> event.
        /// </summary>
        /// <param name="e">An <see cref="DrawProjectEventArgs"/> that contains the event data.</param>
        protected virtual void OnDrawProject(DrawProjectEventArgs e)
        {
            if (DrawProject != null)
            {
                DrawProject(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="DrawPage"/> event.
        /// </summary>
        /// <param name="e">An <see cref="DrawPageEventArgs"/> that contains the event data.</param>
        protected virtual void OnDrawPage(DrawPageEventArgs e)
        {
            if (DrawPage != null)
            {
                DrawPage(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="DrawObject"/> event.
        /// </summary>
        /// <param name="e">An <see cref="DrawObjectEventArgs"/> that contains the event data.</param>
        protected virtual void OnDrawObject(DrawObjectEventArgs e)
        {
            // Setting HideObject on the args here makes GeneralLlCallback return 1 for the object.
            if (DrawObject != null)
            {
                DrawObject(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="HostPrinter"/> event.
        /// </summary>
        /// <param name="e">An <see cref="HostPrinterEventArgs"/> that contains the event data.</param>
        protected virtual void OnHostPrinter(HostPrinterEventArgs e)
        {
            // The ResultValue left on the args becomes the callback's return value, after
            // CallbackData has been copied back.
            if (HostPrinter != null)
            {
                HostPrinter(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="AutoDefineVariable"/> event.
        /// </summary>
        /// <param name="e">An <see cref="AutoDefineElementEventArgs"/> that contains the event data.</param>
        protected virtual void OnAutoDefineVariable(AutoDefineElementEventArgs e)
        {
            // The AutoDefine invocators are not called from GeneralLlCallback; like the others,
            // each raises its event only when it has subscribers.
            if (AutoDefineVariable != null)
            {
                AutoDefineVariable(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="AutoDefineField"/> event.
        /// </summary>
        /// <param name="e">An <see cref="AutoDefineElementEventArgs"/> that contains the event data.</param>
        protected virtual void OnAutoDefineField(AutoDefineElementEventArgs e)
        {
            if (AutoDefineField != null)
            {
                AutoDefineField(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="AutoDefineTable"/> event.
        /// </summary>
        /// <param name="e">An <see cref="AutoDefineDataItemEventArgs"/> that contains the event data.</param>
        protected virtual void OnAutoDefineTable(AutoDefineDataItemEventArgs e)
        {
            if (AutoDefineTable != null)
            {
                AutoDefineTable(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="AutoDefineTableRelation"/> event.
        /// </summary>
        /// <param name="e">An <see cref="AutoDefineDataItemEventArgs"/> that contains the event data.</param>
        protected virtual void OnAutoDefineTableRelation(AutoDefineDataItemEventArgs e)
        {
            if (AutoDefineTableRelation != null)
            {
                AutoDefineTableRelation(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="AutoDefineTableSortOrder"/> event.
        /// </summary>
        /// <param name="e">An <see cref="AutoDefineDataItemEventArgs"/> that contains the event data.</param>
        protected virtual void OnAutoDefineTableSortOrder(AutoDefineDataItemEventArgs e)
        {
            if (AutoDefineTableSortOrder != null)
            {
                AutoDefineTableSortOrder(this, e);
            }
        }

        /// <summary>
        /// Declared internal rather than protected, so only code in this assembly can call or
        /// override it.
        /// </summary>
        internal virtual void OnAutoDefineNewLine(AutoDefineNewLineEventArgs e)
        {
            if (AutoDefineNewLine != null)
            {
                AutoDefineNewLine(this, e);
            }
        }

        internal virtual void OnAutoDefineNewPage(AutoDefineNewPageEventArgs e)
        {
            if (AutoDefineNewPage != null)
            {
                AutoDefineNewPage(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="SaveFilename"/> event.
        /// </summary>
        /// <param name="e">An <see cref="SaveFilenameEventArgs"/> that contains the event data.</param>
        protected virtual void OnSaveFilename(SaveFilenameEventArgs e)
        {
            if (SaveFilename != null)
            {
                SaveFilename(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="NotifyProgress"/> event.
        /// </summary>
        /// <param name="e">An <see cref="NotifyProgressEventArgs"/> that contains the event data.</param>
        protected virtual void OnNotifyProgress(NotifyProgressEventArgs e)
        {
            // Progress is raised only while OpenDesigners is 0. An open designer suppresses it
            // even after the callback's DataBindingMode check has passed.
            if (OpenDesigners == 0 && NotifyProgress != null)
            {
                NotifyProgress(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="DesignerPrintJob"/> event.
        /// </summary>
        /// <param name="e">An <see cref="DesignerPrintJobEventArgs"/> that contains the event data.</param>
        protected virtual void OnDesignerPrintJob(DesignerPrintJobEventArgs e)
        {
            // The in-place designer close case removes AutoDesignerPrintJobHandler from this
            // event, so after that only the remaining subscribers run here.
            if (DesignerPrintJob != null)
            {
                DesignerPrintJob(this, e);
            }
        }
        #endregion Event Invocator
    }
}
