/*
 * Rewrites the bundle's command line into an engine string variable named CommandLineArgs, then
 * drives the engine through detect, plan and apply without user interaction. Run builds the
 * filtered string and starts detection. Each completion callback starts the next phase:
 * OnDetectComplete plans an install and OnPlanComplete applies it. OnApplyComplete then quits with
 * an exit code derived from the apply status. Every message goes through Log, which adds a fixed
 * prefix before writing to the engine log.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: BootstrapperApplication(typeof(SfxArgPassingBA.SfxArgPassingBA))]

namespace SfxArgPassingBA
{
    public class SfxArgPassingBA : BootstrapperApplication
    {
        protected override void Run()
        {
            try
            {
                // Arguments longer than 4000 characters are dropped one by one, while a joined
                // string longer than 32000 characters leaves CommandLineArgs unset.
                int max_chars_per_argument = 4000;
                int max_chars_arguments = 32000;
                // Arguments that are never passed on.
                List<String> ignoreArgs = new List<String> { "-a"};
                StringBuilder filteredArgs = new StringBuilder("");
                // Arguments ending in "_ssw" are passed on without that suffix; all others are passed on unchanged unless ignored.
                string[] args = this.Command.GetCommandLineArgs();
                
                for (int i = 0; i < args.Length; i++)
                {
                    if(args[i].Length > max_chars_per_argument)
                    {
                        Log(args[i] + " Error: Characters per argument exceeded. Input ignored");
                        continue;
                    }
                    // For example, "path=C:\x_ssw" becomes "path=C:\x". The suffix check runs
                    // before the ignore list, so "-a_ssw" is passed on as "-a".
                    if (args[i].EndsWith("_ssw"))
                    {
                        filteredArgs.Append(args[i].Substring(0, (args[i].Length - 4))+" ");
                    }
                    else
                    {
                        if(!ignoreArgs.Contains(args[i]))
                        {
                            // Each kept argument is followed by a space, which separates it from
                            // the next argument or from the "-s" appended below.
                            filteredArgs.Append(args[i]+" ");
                        }
                    }
                }

                // Passive and None display modes both add "-s", and full UI adds nothing.
                if (this.Command.Display == Display.Passive || this.Command.Display == Display.None)
                {
                    Log("We are in silence mode");
                    filteredArgs.Append("-s");
                }
                else
                {
                    Log("We are NOT in silence mode. We are in: " + this.Command.Display.ToString());
                }
        
                string strFilteredArgs = filteredArgs.ToString();

                if (strFilteredArgs.Length > max_chars_arguments)
                {
                    Log("Error: Character limit exceeded");
                }
                else
                {
                    // The variable is written only when the joined string is within the limit.
                    this.Engine.StringVariables["CommandLineArgs"] = strFilteredArgs;
                }

                // Detect already installed apps/bundles.
                this.Engine.Detect();
            }
            catch(Exception ex)
            {
                String preLogInput = "Exception occured: " + ex.Message;
                Log(preLogInput);
                Log(ex.StackTrace);
                // Any exception is logged with its message and stack trace, and the run ends with
                // exit code 1.
                this.Engine.Quit(1);
            }
        }


        protected override void OnDetectComplete(DetectCompleteEventArgs args)
        {
            Log("Callback: OnDetectComplete");
            Log("    Status: " + args.Status.ToString());

            this.Engine.Plan(LaunchAction.Install);
        }

        protected override void OnPlanPackageBegin(PlanPackageBeginEventArgs args)
        {
            Log("Callback: OnPlanPackageBegin");
            Log("    PackageId: " + args.PackageId);
            Log("    Result:    " + args.Result.ToString());
            Log("    State:     " + args.State.ToString());

            // Every package is requested present, whatever state the engine proposed.
            args.State = RequestState.Present;
        }

        protected override void OnPlanComplete(PlanCompleteEventArgs args)
        {
            Log("Callback: OnPlanComplete");
            Log("    Status: " + args.Status.ToString());

            // IntPtr.Zero is passed as the parent window handle.
            this.Engine.Apply(IntPtr.Zero);
        }

        protected override void OnApplyComplete(ApplyCompleteEventArgs args)
        {
            int AppErrorCode = unchecked((int)0x80070000);

            Log("Callback: OnApplyComplete");
            Log("    Restart: " + args.Restart.ToString());
            Log("    Result:  " + args.Result.ToString());
            Log("    Status:  " + args.Status.ToString());

            // A nonzero status has 0x80070000 subtracted, so a status of 0x80070005 gives exit
            // code 5. A zero status is passed through unchanged as success.
            if(args.Status != 0)
            {
                this.Engine.Quit(args.Status - AppErrorCode);
            }
            else
            {
                this.Engine.Quit(args.Status);
            }
        }

        private void Log(string message)
        {
            // A null message is logged as "<null>".
            message = (message == null ? "<null>": message);
            message = " ** BA Log ** " + message;
            this.Engine.Log(LogLevel.Standard, message);
        }
    }
}
