namespace Flow.Core
{
    using System;
    using System.Linq;

    public class CommandLine
    {
        public static bool UninstallInProgress;
        public static bool LaunchSaOnStartup;
        public static bool ErrorRelaunch;
        public static bool FlowAlreadyOpen;

        public CommandLine(string[] args)
        {
            // Switches match case-insensitively in any position. Each construction overwrites all
            // three statics, so an absent switch sets false.
            UninstallInProgress = Has(args, "/uninstall");
            LaunchSaOnStartup = Has(args, "/launchsa");
            ErrorRelaunch = Has(args, "/relaunch");
        }

        private static bool Has(string[] args, string option)
        {
            return args.Any(a => string.Equals(a, option, StringComparison.OrdinalIgnoreCase));
        }
    }
}
