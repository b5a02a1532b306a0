using System;
using System.Linq;
using MileRex.Model.Shared.UIInteraction;

namespace ElriLia.Model.Shared.Setup.Starters.Runner
{
    public enum ActionEnum
    {
        Func,
        Action
    }

    /// <summary>
    /// A call handed to the side that runs it: its kind, the call and its arguments.
    /// </summary>
    public class Envelope
    {
        public Envelope(ActionEnum kind, Func<object[], object> call, object[] args)
        {
            Kind = kind;
            Call = call;
            Args = args;
        }

        public ActionEnum Kind { get; }

        public Func<object[], object> Call { get; }

        public object[] Args { get; }
    }

    public static class TaskCrossDomainMethodMap
    {
        /// <summary>
        /// A call of the method that takes as many of the arguments as the method has parameters.
        /// </summary>
        public static Func<object[], object> Build(Delegate method) =>
            args => method.DynamicInvoke(args.Take(method.Method.GetParameters().Length).ToArray());
    }

    public static class EnvelopedParamsHelper
    {
        public static Envelope CreateEnvelope(ActionEnum kind, Func<object[], object> call, object[] args) => new Envelope(kind, call, args);

        /// <summary>The envelope, when it holds a call of the named kind.</summary>
        public static Envelope OpenEnvelope(Envelope envelope, string kind) =>
            envelope.Kind.ToString() == kind ? envelope : throw new InvalidOperationException($"{envelope.Kind} is no {kind}");
    }

    /// <summary>
    /// Runs an enveloped call for an interaction and keeps its result.
    /// </summary>
    public class EnvelopedResult2
    {
        private readonly Envelope _envelope;

        public EnvelopedResult2(Envelope envelope)
        {
            _envelope = envelope;
        }

        public object Result { get; private set; }

        /// <summary>False, without calling, when the interaction was cancelled.</summary>
        public bool TryCallDelegate(UIInteractionClass uiInteraction)
        {
            if (!uiInteraction.TryWaitToContinue())
                return false;
            Result = _envelope.Call(_envelope.Args);
            return true;
        }
    }
}
