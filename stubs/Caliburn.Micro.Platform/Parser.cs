// Part of a stand-in for the WPF half of Caliburn.Micro (Caliburn.Micro.Platform), which is not served; written from its callers.
using System.Text.RegularExpressions;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Reads Message.Attach texts. InterpretMessageText makes the message for a method name, so a
    /// subclass of ActionMessage can be put in its place.
    /// </summary>
    public static class Parser
    {
        private static readonly Regex MessageRegex = new Regex(
            @"^(\[\s*Event\s+(?<event>\w+)\s*\]\s*=\s*)?\[\s*Action\s+(?<method>\w+)\s*(\((?<arguments>[^)]*)\))?\s*\]$");

        public static Func<DependencyObject, string, ActionMessage> InterpretMessageText =
            (target, methodName) => new ActionMessage { MethodName = methodName };

        internal static IEnumerable<(string EventName, ActionMessage Message)> Parse(DependencyObject target, string text)
        {
            foreach (var part in text.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                var match = MessageRegex.Match(part);
                if (!match.Success)
                {
                    throw new FormatException("Cannot read the message \"" + part + "\".");
                }

                var message = InterpretMessageText(target, match.Groups["method"].Value);
                var arguments = match.Groups["arguments"].Value;
                if (arguments.Trim().Length > 0)
                {
                    message.Parameters.AddRange(arguments.Split(','));
                }
                yield return (match.Groups["event"].Success ? match.Groups["event"].Value : "Click", message);
            }
        }
    }
}
