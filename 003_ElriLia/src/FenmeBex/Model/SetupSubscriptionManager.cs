using System;
using System.Globalization;
using ElriLia.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.Base;
using NLog;

namespace FenmeBex.Model
{
    /// <summary>
    /// Hands the action messages of the tools library (progress, status) to those that subscribed:
    /// the splash and the interactions of its callers.
    /// </summary>
    public class SetupSubscriptionManager
    {
        public static SetupSubscriptionManager Instance { get; } = new SetupSubscriptionManager();

        private Action<ExecActionMessage> _actionHandlers;
        private Action<ExecActionMessage> _statusHandlers;

        /// <summary>The package broker of the setups started (see SetupIni.ProgramStandardTools).</summary>
        public string Broker { get; private set; }

        public void SetBroker(string broker) => Broker = broker;

        /// <summary>The language of the texts: the current UI culture of the library.</summary>
        public void SetLanguage(string language) => CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(language);

        public void SubscribeToMessageBoxRequest(Action<ExecActionMessage> handler) => _actionHandlers += handler;

        public void SubscribeToStatusRequest(Action<ExecActionMessage> handler) => _statusHandlers += handler;

        public void UnsubscribeFromActionRequest() => _actionHandlers = null;

        public void UnsubscribeFromStatusRequest() => _statusHandlers = null;

        /// <summary>
        /// A progress value goes to the action subscribers, a status text to the status subscribers.
        /// </summary>
        public void Publish(ExecActionMessage message)
        {
            MessageProcessingDynamicState.LastMessage = message;
            (message.Action == ExecAction.Progress ? _actionHandlers : _statusHandlers)?.Invoke(message);
        }
    }

    /// <summary>
    /// Where the tools library reports what it does and what failed.
    /// </summary>
    public class MessageSubscriberBase
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private static readonly MessageSubscriberBase Instance = new MessageSubscriberBase();

        public static MessageSubscriberBase GetInstance() => Instance;

        public string ProgramName { get; set; }

        public void OnAction(int action, string text) => SetupSubscriptionManager.Instance.Publish(new ExecActionMessage((ExecAction)action, text));

        /// <summary>
        /// Logs the error, shows it as the status and gives its code back as the result.
        /// </summary>
        public int OnError(uint errorCode, string text)
        {
            Log.Error($"{ProgramName}: error {errorCode} ({(ErrorCodes)errorCode}): {text}");
            OnAction((int)ExecAction.SplashInfo, text);
            return (int)errorCode;
        }
    }
}
