/*
 * Runs a console loop that reads one command per line from standard input and turns each into a
 * call on the editor's ScriptContextObj. Main starts the editor once, and its report callback
 * prints context events as lines. Run splits each line into words and picks a handler by the first
 * word. The handlers name steps by StepID, and FindStep maps each ID to a locator by asking the
 * context again for every step each time. Print bypasses the context and reads the actions
 * manager, so it shows the script text as the context last wrote it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.LoadRunner.CorrelationBackEnd;
using IXVEVO.LoadRunner.CorrelationSDK;
using IXVEVO.LoadRunner.Interop.VugenBackEnd;
using ScriptEditorStandIn;

namespace ScriptContextHost
{
    /// <summary>
    /// Does the host's part: starts ScriptContextObj on a script folder through the stand-in script
    /// editor, then drives it by the commands read from standard input, one a line.
    /// </summary>
    public class Program
    {
        static ScriptEditor m_Editor;

        public static void Main(string[] args)
        {
            // The script folder is the first argument; it is read before the loop, outside the
            // try, so a missing argument is not caught there.
            m_Editor = ScriptEditor.Start(args[0], Console.WriteLine);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Any exception from a command, such as an unknown StepID or a missing word,
                // prints only its message, and the loop goes on to the next line.
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        static void Run(string line)
        {
            // Runs of spaces count as one separator, and a blank line gives no words and is
            // ignored.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            switch (words[0])
            {
                case "correlatable":
                case "extraction":
                case "snapshot":
                    Query(words);
                    break;
                case "params":
                    m_Editor.Context.QueryCorrelationParameterNames(out List<string> names);
                    Console.WriteLine(string.Join(" ", names));
                    break;
                case "add":
                    // The line is split into at most four parts so that the step text keeps its
                    // spaces: "add after 12 web_url(\"a\", \"URL=x\");" gives "add", "after", "12"
                    // and the whole call.
                    Add(line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries));
                    break;
                case "delete":
                    // Every StepID is resolved before DeleteSteps is called, so one unknown ID
                    // throws and nothing is deleted.
                    m_Editor.Context.DeleteSteps(words.Skip(1).Select(FindStep).ToList(), false);
                    break;
                case "update":
                    Update(words);
                    break;
                case "refresh":
                    m_Editor.Context.RefreshData();
                    break;
                case "invalidate":
                    m_Editor.Context.InvalidateData();
                    break;
                case "print":
                    Print();
                    break;
                default:
                    Console.WriteLine("Unknown command: " + words[0]);
                    break;
            }
        }

        static eQueryScope ParseScope(string word)
        {
            // "after" becomes "QUERY_AFTER"; a word with no matching member makes Enum.Parse
            // throw, and Main prints the message.
            return Enum.Parse<eQueryScope>("QUERY_" + word.ToUpperInvariant());
        }

        static void Query(string[] words)
        {
            eQueryScope scope = ParseScope(words[1]);
            // Without a third word the current step is null; FindStep uses null with QUERY_ALL
            // when it wants every step.
            IStepLocator current = (words.Length > 2) ? FindStep(words[2]) : null;
            IEnumerable<IStepLocator> found;
            if (words[0] == "correlatable")
            {
                m_Editor.Context.QueryCorrelatableSteps(current, scope, out List<ICorrelatableObject> steps);
                found = steps;
            }
            else if (words[0] == "extraction")
            {
                m_Editor.Context.QueryExtractionSteps(current, scope, out List<IStepLocator> steps);
                found = steps;
            }
            else
            {
                m_Editor.Context.QuerySnapshotSteps(current, scope, out List<ISnapshotObject> steps);
                found = steps;
            }
            // A null answer prints "no steps", while an empty list prints nothing.
            if (found == null) Console.WriteLine("no steps");
            else foreach (IStepLocator step in found) PrintStep(step);
        }

        static void PrintStep(IStepLocator step)
        {
            // StepInfo is null for a step made by a caller and not yet in the script, and such a
            // step prints as "new" instead of an ID.
            IStepInfo info = (IStepInfo)((StepLocatorImpl)step).StepInfo;
            Console.WriteLine("{0} {1} {2} {3}", (info == null) ? "new" : info.StepID.ToString(),
                step.ActionName, step.StepType, step.StepName);
            if (step is ISnapshotObject snapshot)
            {
                Console.WriteLine("    record={0} replay={1}", snapshot.RecordSnapshotFileName,
                    snapshot.ReplaySnapshotFileName);
            }
            if (step is ICorrelatableObject correlatable)
            {
                List<ICorrelatableProperty> properties = null;
                // The list comes back through the ref argument, so it starts as null here.
                correlatable.GetPropertiesCollection(ref properties);
                foreach (ICorrelatableProperty property in properties)
                    Console.WriteLine("    {0}={1} {2}", property.Name, property.Value, property.Type);
            }
        }

        /// <summary>
        /// The step, among the QUERY_ALL answers, whose StepInfo has this StepID.
        /// </summary>
        static IStepLocator FindStep(string stepId)
        {
            // All three queries run on every call, so each StepID lookup costs three full queries.
            m_Editor.Context.QueryCorrelatableSteps(null, eQueryScope.QUERY_ALL, out List<ICorrelatableObject> correlatable);
            m_Editor.Context.QueryExtractionSteps(null, eQueryScope.QUERY_ALL, out List<IStepLocator> extraction);
            m_Editor.Context.QuerySnapshotSteps(null, eQueryScope.QUERY_ALL, out List<ISnapshotObject> snapshot);
            // A step that belongs to several kinds appears in more than one list, and
            // FirstOrDefault takes the first match in the order correlatable, extraction,
            // snapshot.
            IStepLocator found = correlatable.Concat(extraction).Concat(snapshot ?? new List<ISnapshotObject>())
                .FirstOrDefault(step => (((StepLocatorImpl)step).StepInfo is IStepInfo info)
                    && (info.StepID.ToString() == stepId));
            return found ?? throw new ArgumentException("No step " + stepId);
        }

        /// <summary>
        /// add before|after &lt;stepId&gt; &lt;step&gt; [| &lt;step&gt; ...]
        /// </summary>
        static void Add(string[] parts)
        {
            // parts[1] is "before" or "after", which maps to QUERY_BEFORE or QUERY_AFTER.
            eQueryScope scope = ParseScope(parts[1]);
            IStepLocator current = FindStep(parts[2]);
            List<IStepLocator> newSteps = new List<IStepLocator>();
            // Several new steps are separated by " | ", so a step text that contains " | " is
            // split in two.
            foreach (string text in parts[3].Split(" | "))
            {
                StepLocatorImpl step;
                // With the marker "// ", the text "// Correlation comment: x" becomes a comment
                // step whose Comment is "Correlation comment: x".
                if (text.StartsWith(CorrelationDefs.CORRELATION_MARKER))
                {
                    CorrelationCommentObject comment = new CorrelationCommentObject();
                    comment.Comment = text.Substring(CorrelationDefs.CORRELATION_MARKER.Length);
                    step = comment;
                }
                else
                {
                    IStepInfo info = null;
                    // The analyzer parses the text into a step, and a line that is not a method
                    // call gives no Data and is rejected below.
                    m_Editor.ScriptAnalizerPtr.ParseStep(text, ref info);
                    step = (StepLocatorImpl)info.Data ?? throw new ArgumentException("Not a method call: " + text);
                }
                // Each new step gets the anchor step's action name.
                step.ActionName = current.ActionName;
                newSteps.Add(step);
            }
            m_Editor.Context.AddSteps(current, scope, newSteps, false);
        }

        /// <summary>
        /// update &lt;stepId&gt; &lt;name&gt;=&lt;value&gt; [&lt;stepId&gt; &lt;name&gt;=&lt;value&gt; ...]
        /// </summary>
        static void Update(string[] words)
        {
            List<IStepLocator> steps = new List<IStepLocator>();
            // The words are read in pairs of StepID and name=value; an incomplete last pair is
            // ignored, so "update 5 A=1 6" updates only step 5.
            for (int i = 1; i + 1 < words.Length; i += 2)
            {
                ICorrelatableObject step = FindStep(words[i]) as ICorrelatableObject
                    ?? throw new ArgumentException("Step " + words[i] + " is not correlatable");
                string[] property = words[i + 1].Split('=', 2);
                List<ICorrelatableProperty> properties = null;
                step.GetPropertiesCollection(ref properties);
                ICorrelatableProperty found = properties.Find(p => p.Name == property[0])
                    ?? throw new ArgumentException("No property " + property[0] + " in step " + words[i]);
                // The property objects are the step's own, so this sets the value that UpdateSteps
                // will read.
                found.UpdatedValue = property[1];
                // A step is sent once, even when several of its properties change.
                if (!steps.Contains(step)) steps.Add(step);
            }
            m_Editor.Context.UpdateSteps(steps, false);
        }

        static void Print()
        {
            foreach (ScriptAction action in m_Editor.ActionsManagerPtr.Actions)
            {
                Console.WriteLine("{0}{1}", action.Name, (action.Modified != 0) ? " (modified)" : "");
                // The StepID is right-aligned in four columns before the step's line.
                foreach (ScriptStep step in action.Steps) Console.WriteLine("{0,4}  {1}", step.StepID, step.Text);
            }
        }
    }
}
