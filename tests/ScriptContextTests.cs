using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.LoadRunner.CorrelationBackEnd;
using IXVEVO.LoadRunner.CorrelationSDK;
using IXVEVO.LoadRunner.Interop.VugenBackEnd;
using IXVEVO.LoadRunner.ScriptContext;
using ScriptEditorStandIn;
using Xunit;

namespace ScriptContext.Tests
{
    /// <summary>
    /// Each test starts ScriptContextObj as the host does, on a script that it writes.
    /// </summary>
    public class ScriptContextTests : IDisposable
    {
        // StepIDs 1 to 9, a line each: the comment is 3, its save-param 4, the requests 5 and 7.
        const string ACTION = "Action()\n{\n"
            + "\t// Correlation comment: Original value='8f2a' Name='SessionId'\n"
            + "\tweb_reg_save_param(\"SessionId\", \"LB=sid=\", \"RB=&\", LAST);\n"
            + "\tweb_url(\"login\", \"URL=http://h/login\", \"Body=<a/>\", \"Mode=HTML\", \"Snapshot=t1.inf\", LAST);\n"
            + "\tlr_think_time(2);\n"
            + "\tweb_submit_form(\"logout\", \"Snapshot=t2.inf\", LAST);\n"
            + "\treturn 0;\n}\n";
        /// <summary>
        /// These are the event strings the host passes to the callback given at start, and tests
        /// compare m_Events with sequences of them.
        /// </summary>
        const string STARTED = "OnApplyCorrelationStarted";
        const string SUCCEEDS = "OnApplyCorrelationEnded eCorrelationStudio_Succeeds";
        const string FAILS = "OnApplyCorrelationEnded eCorrelationStudio_ScriptStateError";
        const eQueryScope ALL = eQueryScope.QUERY_ALL;
        const eQueryScope BEFORE = eQueryScope.QUERY_BEFORE;
        const eQueryScope AFTER = eQueryScope.QUERY_AFTER;

        /// <summary>
        /// Each test gets its own folder, since xUnit makes a new instance of the class per test;
        /// Dispose removes it with everything written into it.
        /// </summary>
        string m_Folder = Directory.CreateTempSubdirectory().FullName;
        List<string> m_Events = new List<string>();
        ScriptEditor m_Editor;
        ScriptContextObj m_Context;

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// Writes the files, given as name and text pairs, and starts the host on them.
        /// </summary>
        void Start(params string[] files)
        {
            // Arguments alternate name and text, so an even count is expected; a name may include
            // subfolders, as replay/Action/t1.inf does, and these are created first.
            for (int i = 0; i < files.Length; i += 2)
            {
                string path = Path.Combine(m_Folder, files[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, files[i + 1]);
            }
            // The files must be in place before this call, because the editor reads the folder
            // when it starts; m_Events.Add becomes its event callback.
            m_Editor = ScriptEditor.Start(m_Folder, m_Events.Add);
            m_Context = m_Editor.Context;
        }

        void StartAction()
        {
            Start("Action.c", ACTION, "replay/Action/t1.inf", "<html/>");
        }

        ScriptAction Action()
        {
            return m_Editor.ActionsManagerPtr.Actions.Cast<ScriptAction>().First();
        }

        List<string> Lines()
        {
            return Action().Steps.Cast<ScriptStep>().Select(step => step.Text).ToList();
        }

        static int Id(IStepLocator step)
        {
            // The step ID comes from the IStepInfo behind the locator, so this works only for
            // locators that are StepLocatorImpl.
            return ((IStepInfo)((StepLocatorImpl)step).StepInfo).StepID;
        }

        static List<IStepLocator> Chain(IStepLocator step, int count)
        {
            List<IStepLocator> chain = new List<IStepLocator>();
            // The chain starts with step itself and follows NextStep, so Chain(x, 3) gives x,
            // x.NextStep and the step after that.
            for (; chain.Count < count; step = step.NextStep) chain.Add(step);
            return chain;
        }

        List<ICorrelatableObject> Correlatable(IStepLocator current, eQueryScope scope)
        {
            m_Context.QueryCorrelatableSteps(current, scope, out List<ICorrelatableObject> steps);
            return steps;
        }

        List<IStepLocator> Extraction(IStepLocator current, eQueryScope scope)
        {
            m_Context.QueryExtractionSteps(current, scope, out List<IStepLocator> steps);
            return steps;
        }

        List<ISnapshotObject> Snapshots(IStepLocator current, eQueryScope scope)
        {
            // Unlike the other queries, this one leaves null rather than an empty list when there
            // are no snapshot steps, as the tests check.
            m_Context.QuerySnapshotSteps(current, scope, out List<ISnapshotObject> steps);
            return steps;
        }

        List<string> ParameterNames()
        {
            m_Context.QueryCorrelationParameterNames(out List<string> names);
            return names;
        }

        /// <summary>
        /// A correlation comment and its save-param, new to the script, as a caller makes them.
        /// </summary>
        List<IStepLocator> NewSteps(string name)
        {
            // The comment object is built directly, while the save-param comes from parsing its
            // call text, with the SaveParamCall taken from the parsed Data; both get ActionName
            // set to name the action they go into.
            CorrelationCommentObject comment = new CorrelationCommentObject();
            comment.ActionName = "Action";
            comment.Comment = "Correlation comment: Original value='1' Name='" + name + "'";
            IStepInfo parsed = null;
            m_Editor.ScriptAnalizerPtr.ParseStep("web_reg_save_param(\"" + name + "\", LAST);", ref parsed);
            SaveParamCall saveParam = (SaveParamCall)parsed.Data;
            saveParam.ActionName = "Action";
            return new List<IStepLocator> { comment, saveParam };
        }

        [Fact]
        public void QueryAllGivesTheScriptsSteps()
        {
            StartAction();
            List<IStepLocator> extraction = Extraction(null, ALL);
            // Step IDs count ACTION's lines from one, so the comment on its third line is step 3.
            Assert.Equal(new[] { 3, 4 }, extraction.Select(Id));
            // The comment keeps its leading "// " but not the tab before it.
            Assert.Equal("// Correlation comment: Original value='8f2a' Name='SessionId'",
                ((CorrelationCommentObject)extraction[0]).Comment);
            Assert.Equal("SessionId", ((ICorrelationObjectBase)extraction[1]).ParameterName);
            Assert.Same(extraction[0], extraction[1].PrevStep);
            // t1.inf has a replay snapshot because Start wrote replay/Action/t1.inf; t2.inf has
            // none, so its replay name is the empty string and that entry ends in a space.
            Assert.Equal(new[] { "5 t1.inf replay/Action/t1.inf", "7 t2.inf " }, Snapshots(null, ALL).Select(
                step => Id(step) + " " + step.RecordSnapshotFileName + " " + step.ReplaySnapshotFileName));
            // The snapshot step with no properties is not correlatable.
            List<ICorrelatableObject> correlatable = Correlatable(null, ALL);
            Assert.Equal(new[] { 5 }, correlatable.Select(Id));
            List<ICorrelatableProperty> properties = null;
            correlatable[0].GetPropertiesCollection(ref properties);
            // Each property is shown as its name, value and type. The web_url's URL, Body and Mode
            // arguments become the three properties; its step name, Snapshot argument and LAST do
            // not.
            Assert.Equal(new[] { "URL=http://h/login eCPT_URL", "Body=<a/> eCPT_XML", "Mode=HTML eCPT_String" },
                properties.Select(property => property.Name + "=" + property.Value + " " + property.Type));
            // Names come from save-params, so the script's one save-param gives one name.
            Assert.Equal(new[] { "SessionId" }, ParameterNames());
        }

        [Fact]
        public void QueriesBeforeAndAfterAStepLeaveItOutAndNeedIt()
        {
            StartAction();
            List<IStepLocator> extraction = Extraction(null, ALL);
            IStepLocator login = Correlatable(null, ALL)[0];
            IStepLocator logout = Snapshots(null, ALL)[1];
            // A BEFORE query lists the nearest step first: from login (5) it gives the save-param
            // 4, then the comment 3.
            Assert.Equal(new[] { 4, 3 }, Extraction(login, BEFORE).Select(Id));
            Assert.Equal(new[] { 4 }, Extraction(extraction[0], AFTER).Select(Id));
            Assert.Equal(new[] { 5 }, Correlatable(logout, BEFORE).Select(Id));
            Assert.Equal(new[] { 5 }, Correlatable(extraction[0], AFTER).Select(Id));
            Assert.Equal(new[] { 7 }, Snapshots(login, AFTER).Select(Id));
            // No snapshot step lies before login, and the result is null rather than empty.
            Assert.Null(Snapshots(login, BEFORE));
            // Only QUERY_ALL works without a current step; NONE, BEFORE and AFTER with null all
            // throw.
            foreach (eQueryScope scope in new[] { eQueryScope.QUERY_NONE, BEFORE, AFTER })
            {
                Assert.Throws<Exception>(() => Correlatable(null, scope));
                Assert.Throws<Exception>(() => Extraction(null, scope));
                Assert.Throws<Exception>(() => Snapshots(null, scope));
            }
        }

        [Fact]
        public void InitPairsACommentOnlyWithTheNextVisibleSaveParamOfItsNameAndAction()
        {
            // Four comments test the pairing. Kept pairs across the declaration line, Other is
            // left unpaired by the differing save-param name, Gap is broken by the think-time call
            // in between, and Next has its save-param in another action, B. The rpc action holds a
            // web_url with a snapshot.
            Start("A.c", "A()\n{\n\t// Correlation comment: Original value='1' Name='Kept'\n\tint i;\n"
                    + "\tweb_reg_save_param(\"Kept\", LAST);\n"
                    + "\t// Correlation comment: Original value='2' Name='Other'\n"
                    + "\tweb_reg_save_param(\"Differs\", LAST);\n"
                    + "\t// Correlation comment: Original value='3' Name='Gap'\n\tlr_think_time(1);\n"
                    + "\tweb_reg_save_param(\"Gap\", LAST);\n"
                    + "\t// Correlation comment: Original value='4' Name='Next'\n}\n",
                "B.c", "\tweb_reg_save_param(\"Next\", LAST);\n",
                "C.rpc", "web_url(\"rpc\", \"URL=http://h/rpc\", \"Snapshot=t9.inf\", LAST);\n");
            // Only the Kept comment (3) and its save-param (5) are extraction steps.
            Assert.Equal(new[] { 3, 5 }, Extraction(null, ALL).Select(Id));
            Assert.Empty(Correlatable(null, ALL));
            // The request in the rpc action yields neither a correlatable step nor a snapshot
            // step.
            Assert.Null(Snapshots(null, ALL));
            // Parameter names come from every save-param, paired or not, in action order.
            Assert.Equal(new[] { "Kept", "Differs", "Gap", "Next" }, ParameterNames());
        }

        [Fact]
        public void AddStepsInsertsEachNewStepWithAnEmptyStepAndLinksThemInOrder()
        {
            StartAction();
            IStepLocator saveParam = Extraction(null, ALL)[1];
            IStepLocator login = Correlatable(null, ALL)[0];
            IStepLocator logout = Snapshots(null, ALL)[1];
            List<IStepLocator> after = NewSteps("Order");
            // False as the last argument lets the start and end events fire, as the final assert
            // shows.
            m_Context.AddSteps(login, AFTER, after, false);
            List<IStepLocator> before = NewSteps("Cart");
            m_Context.AddSteps(login, BEFORE, before, false);
            // In the expected texts from index 4 on, each new step inserted before login is
            // followed by its own empty step, while after login both empty steps follow the pair.
            // The comment gets two tabs and "// ", and the save-param gets no indent.
            Assert.Equal(new[]
            {
                "\t\t// Correlation comment: Original value='1' Name='Cart'", "",
                "web_reg_save_param(\"Cart\", LAST);", "",
                ACTION.Split('\n')[4],
                "\t\t// Correlation comment: Original value='1' Name='Order'",
                "web_reg_save_param(\"Order\", LAST);", "", "",
                "\tlr_think_time(2);"
            }, Lines().Skip(4).Take(10));
            // The chain skips the empty steps and the think-time step, going from the old
            // save-param through the Cart pair, login and the Order pair to logout.
            Assert.Equal(new[] { saveParam, before[0], before[1], login, after[0], after[1], logout },
                Chain(saveParam, 7));
            // New names are appended in the order of the AddSteps calls, so Order comes before
            // Cart.
            Assert.Equal(new[] { "SessionId", "Order", "Cart" }, ParameterNames());
            Assert.Equal(new[] { STARTED, SUCCEEDS, STARTED, SUCCEEDS }, m_Events);
        }

        [Fact]
        public void DeleteStepsRemovesTheLineJoinsTheChainAndFailsOnAStepThatIsGone()
        {
            StartAction();
            List<IStepLocator> extraction = Extraction(null, ALL);
            IStepLocator login = Correlatable(null, ALL)[0];
            m_Context.DeleteSteps(new List<IStepLocator> { extraction[1] }, false);
            Assert.DoesNotContain(Lines(), line => line.Contains("web_reg_save_param"));
            // Deleting the save-param joins its neighbours, so the comment now links straight to
            // login.
            Assert.Same(login, extraction[0].NextStep);
            Assert.Same(extraction[0], login.PrevStep);
            // The only parameter name went with the save-param.
            Assert.Empty(ParameterNames());
            // Modified is 1 on the action that changed.
            Assert.Equal(1, Action().Modified);
            // The same comment is passed twice, so the second copy names a step that is already
            // gone.
            m_Context.DeleteSteps(new List<IStepLocator> { extraction[0], extraction[0] }, false);
            // That call starts as usual but ends with the script state error instead of success.
            Assert.Equal(new[] { STARTED, SUCCEEDS, STARTED, FAILS }, m_Events);
        }

        [Fact]
        public void UpdateStepsWritesOnlyTheUpdatedValuesAndFiresNoEventWhenAsked()
        {
            StartAction();
            ICorrelatableObject login = Correlatable(null, ALL)[0];
            List<ICorrelatableProperty> properties = null;
            login.GetPropertiesCollection(ref properties);
            // Only the URL property gets an updated value.
            properties[0].UpdatedValue = "http://h/login?sid={SessionId}";
            // True as the last argument suppresses the start and end events.
            m_Context.UpdateSteps(new List<IStepLocator> { login }, true);
            // Only the URL value changes in the saved step; Body, Mode and Snapshot are written as
            // they were, and the leading tab is kept.
            Assert.Equal("\tweb_url(\"login\", \"URL=http://h/login?sid={SessionId}\", \"Body=<a/>\", \"Mode=HTML\", "
                + "\"Snapshot=t1.inf\", LAST);", Lines()[4]);
            Assert.Equal(1, Action().Modified);
            Assert.Empty(m_Events);
        }

        [Fact]
        public void InvalidateDataClearsTheListsAndAStepAddedThenLeavesTheChain()
        {
            StartAction();
            IStepLocator login = Correlatable(null, ALL)[0];
            IStepLocator logout = Snapshots(null, ALL)[1];
            m_Context.InvalidateData();
            Assert.Empty(Correlatable(null, ALL));
            Assert.Empty(Extraction(null, ALL));
            // As before, an empty snapshot result is null.
            Assert.Null(Snapshots(null, ALL));
            Assert.Empty(ParameterNames());
            // AddSteps still writes to the script after the lists are cleared.
            m_Context.AddSteps(login, AFTER, NewSteps("Order"), false);
            // Step text 4 is login, 5 the new comment and 6 its save-param, as in the layout
            // checked in the AddSteps test.
            Assert.Equal("web_reg_save_param(\"Order\", LAST);", Lines()[6]);
            // The new steps are not linked in, so login still leads straight to logout.
            Assert.Same(logout, login.NextStep);
            // Nor is the added save-param's name recorded.
            Assert.Empty(ParameterNames());
        }
    }
}
