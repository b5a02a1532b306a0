/*
 * Shared base for setup starters. It holds the program path, ini objects, window manager and UI
 * channel, and declares the asynchronous Start that each derived starter implements. The three
 * constructors differ only in where the program path and the auto-renew ini come from, and all of
 * them finish in Init. ExecuteSetup by default ignores its arguments and runs Start synchronously.
 * DoExecution shows the progress splash, waits for it, then calls ExecuteSetup and sets the named
 * abort event if a SetupException escapes. Dispose does nothing here and is overridden by starters
 * that own resources.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using NLog;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Agents;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Exceptions;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Ini.AutoRenew;
using MileRex.Model.Shared.MMServices.RenewService.Events;
using MileRex.Model.Shared.UIInteraction;

namespace ElriLia.Model.Shared.Setup.Starters
{
    public abstract partial class StarterBase : IDisposable
    {
        /// <summary>
        /// One logger per starter instance, named after the current class.
        /// </summary>
        private readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
        protected IAutoRenewIni _autoRenewIni;
        protected readonly string _programPath;
        protected SetupIni _setupIni;
        protected IWindowManager _windowManager;
        protected UIInteractionClass _uiInteraction;
        protected string _programId;
        /// <summary>
        /// Unless overridden, every parameter is ignored and Start runs to completion on the
        /// calling thread; GetAwaiter().GetResult() rethrows the original exception instead of an
        /// AggregateException.
        /// </summary>
        protected virtual void ExecuteSetup(bool useRenewService, SetupTaskEnum setupTask, string param1,
            string param2, bool? autoRenewCheckOn, bool? grantUserAccess, string startDirectory,
            string curInstallDirectory, UIInteractionClass uiInteration, string MileRexPath = "",
            MainFileShortcutLevel mainShortcutLevel = MainFileShortcutLevel.None, string abortEventName = "",
            string baseProgressStatus = "", Dictionary<IntPtr, string> numberedStatusesDic = null,
            bool hideForm = false, bool backupFiles = false) => Start().GetAwaiter().GetResult();

        public abstract Task<int> Start();

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected StarterBase(string programId, string programPath, UIInteractionClass uiInteraction, IWindowManager windowManager, IAutoRenewIni autoRenewIni)
        {
            _programPath = programPath;

            // The setup ini is built from the program id and path.
            Init(programId, new SetupIni(programId, programPath), uiInteraction, windowManager, autoRenewIni);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected StarterBase(string programId, string programPath, UIInteractionClass uiInteraction, IWindowManager windowManager)
        {
	        // When no ini is passed, a new AutoRenewIni from its parameterless constructor is
	        // used.
	        var autoRenewIni = new AutoRenewIni();

	        _programPath = programPath;

			Init(programId, new SetupIni(programId, programPath), uiInteraction, windowManager, autoRenewIni);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected StarterBase(string programId, SetupIni setupIni, UIInteractionClass uiInteraction, IWindowManager windowManager, IAutoRenewIni autoRenewIni)
        {
	        // The program path comes from the setup ini here.
	        _programPath = setupIni.ProgramPath;

			Init(programId, setupIni, uiInteraction, windowManager, autoRenewIni);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Init(string programId, SetupIni setupIni, UIInteractionClass uiInteraction, IWindowManager windowManager, IAutoRenewIni autoRenewIni)
        {
	        // Every constructor ends here, so "ctor" is logged once per starter.
	        logger.Debug("ctor");

			_setupIni = setupIni;
            _uiInteraction = uiInteraction;
            _windowManager = windowManager;
	        _programId = programId;
	        _autoRenewIni = autoRenewIni;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void DoExecution(SetupTaskEnum task, string param1, string mileRexDir,
            string startDirectory, string status, UIInteractionClass actionInteractionClass, bool backupFiles = false)
        {
            // The splash is disposed after the action below has returned or thrown.
            using (var vaShowSplash = _windowManager.Get(ViewNameDefinitions.ProgressViewName))
            {
                logger.Debug($"bf в отдельном потоке");

                actionInteractionClass.SendData(ActionReceiverNames.NameOfActualAction, status);

                // The action is invoked directly at the end of this block, on the calling thread.
                var action = new Action(
                    () =>
                    {
                        try
                        {
                            while (!vaShowSplash.IsFormLoaded)
                            {
                            }

                            // The tick count measures how long the wait for continuing takes; the
                            // difference is logged in milliseconds.
                            var an = Environment.TickCount;

                            // The status is sent again once the form has loaded.
                            actionInteractionClass.SendData(ActionReceiverNames.NameOfActualAction, status);

                            var bloaded = actionInteractionClass.TryWaitToContinue();

                            logger.Debug($"ожидание готовности к работе в потоке {Environment.TickCount - an}");

                            // If the UI does not allow continuing, setup is skipped and the method
                            // returns normally.
                            if (!bloaded) return;

                            // The named abort event is opened for the duration of the setup and
                            // disposed afterwards.
                            using (var _abortEvent = new ServiceEvent(ActionDefinitions.AbortEventName))
                            {
                                try
                                {
                                    // Spins until the splash reports that it is shown on the main
                                    // thread.
                                    while (!vaShowSplash.IsFormShownInMainThread)
                                    {
                                    }

                                    // Arguments by position: mileRexDir fills the startDirectory
                                    // parameter and startDirectory fills curInstallDirectory. The
                                    // renew service and grant-access flags are true,
                                    // autoRenewCheckOn is null and param2 is empty.
                                    ExecuteSetup(true, task, param1, string.Empty, null, true, mileRexDir, startDirectory,
                                        actionInteractionClass, backupFiles: backupFiles);

	                                return;
                                }
                                catch (SetupException)
                                {
                                    // The abort event is set before the exception is rethrown, so
                                    // whatever waits on that event sees the failure.
                                    _abortEvent.Set();

                                    throw;
                                }

                            }
                        }
                        catch (ConnectException exc)
                        {
                            throw;
                        }
                        catch (ProgramCloseException exc)
                        {
                            throw;
                        }
                        catch (RenewOriginException exc)
                        {
                            throw;
                        }
                        catch (DownloadException exc)
                        {
                            throw;
                        }
                        catch (SetupParamException exc)
                        {
                            throw;
                        }
                        catch (Exception exc)
                        {
                            // Any exception not listed above is wrapped, including a
                            // SetupException that does not derive from one of the listed types.
                            throw new SomeErrorsException(exc);
                        }
                    }
                );

                action();
            }

        }

        /// <summary>
        /// Does nothing here; derived starters override it to release what they own.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
