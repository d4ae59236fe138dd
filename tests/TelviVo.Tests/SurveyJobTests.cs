/*
 * Drives the app through a text-command host, the way a user would, to fill in surveys on a
 * record, then checks what the fake API server stored. Each test signs in, opens a new instance
 * from the record's Surveys tab through NewInstance, and steps through screens with Tap, Type and
 * Run, asserting on the screen text each command returns. After and Number reach an answer control
 * by its position after a question's label, and Answer reads a question's values back out of the
 * server's JSON. The class shares one ApiServerFixture, so server lookups pick their instance by
 * values that set it apart.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TelviVo.AndroidHost;
using Xunit;
using static TelviVo.Tests.Jobs;

namespace TelviVo.Tests
{
    /// <summary>
    /// Job 9: surveys on a record (North Depot), filled in on the survey pages through the host.
    /// </summary>
    public class SurveyJobTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// Holds the fake server whose Store.Data the tests read after uploads.
        /// </summary>
        readonly ApiServerFixture _fixture;

        public SurveyJobTests(ApiServerFixture fixture) => _fixture = fixture;

        /// <summary>Signed in as ben, a new instance of the survey started from North Depot's Surveys tab.</summary>
        static Host NewInstance(string survey)
        {
            var host = SignedIn();
            host.Run("wait");
            Tap(host, "\"North Depot\"");
            // The record page must be showing before the Surveys tab is tapped; wait returns the
            // dump of the new screen.
            Assert.StartsWith("== ModuleContentPage \"North Depot\"", host.Run("wait"));
            Tap(host, "Tab \"Surveys\"");
            host.Run("wait");
            Tap(host, survey);
            Tap(host, "+ New Survey");
            host.Run("wait");
            return host;
        }

        /// <summary>Runs a command on the element some lines after the one holding the text (a question's answer).</summary>
        static string After(Host host, string text, int lines, string command, string value = "") =>
            host.Run($"{command} {int.Parse(Number(host, text)) + lines} {value}".Trim());

        /// <summary>The values of a question's answer in an instance the server holds, joined.</summary>
        static string Answer(JObject instance, int questionId) =>
            string.Join(",", instance["AnswerContents"].Where(a => (int)a["MasterQuestionId"] == questionId)
                .SelectMany(a => a.Children<JProperty>()).Where(p => p.Value is JArray).SelectMany(p => p.Value).Select(v => (string)v["Value"]));

        [Fact]
        public void FillsEveryAnswerTypeCompletesAndUploadsIt()
        {
            // A fresh data folder holds the picture and document files; the environment variables
            // name them for the host's picture and document steps, and plan.pdf comes back below
            // as the name of question 15's document.
            var files = Directory.CreateDirectory(NewDataDir()).FullName;
            File.WriteAllBytes(Path.Combine(files, "photo.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC"));
            File.WriteAllText(Path.Combine(files, "plan.pdf"), "%PDF-1.4 site plan");
            Environment.SetEnvironmentVariable("TELVIVO_PICTURE", Path.Combine(files, "photo.png"));
            Environment.SetEnvironmentVariable("TELVIVO_DOCUMENT", Path.Combine(files, "plan.pdf"));
            var host = NewInstance("Site Inspection");

            Tap(host, "General");
            host.Run("wait");
            // After looks up the element number that holds the label and adds the offset: if
            // "weather on site" is element 15, this runs "type 17 Sunny"; with no value, the
            // trailing space is trimmed, as in "tap 17".
            After(host, "weather on site", 2, "type", "Sunny");
            After(host, "Describe what", 2, "type", "All fine");
            // This is typed as 12.7 but checked below as 12, so the number question keeps only the
            // whole part.
            After(host, "How many people", 2, "type", "12.7");
            After(host, "When did you arrive", 1, "tap");
            Type(host, "pick a date", "2024-06-01");
            // Picks the second entry, index 1, which the server stores as option 32.
            After(host, "overall condition", 1, "pick", "1");
            After(host, "Which issues", 1, "tap");
            After(host, "Which issues", 3, "tap");
            After(host, "roof in", 2, "tap");
            After(host, "last serviced", 1, "tap");
            Type(host, "pick a date", "2024-05-01");
            After(host, "When did you leave", 1, "tap");
            Type(host, "pick a time", "16:45");
            After(host, "e-mail address", 2, "type", "site@example.com");
            After(host, "phone number", 2, "type", "5550102030");
            After(host, "Who follows this up?", 1, "tap");
            host.Run("wait");
            Tap(host, "Ben Okafor");
            // Ok confirms the chosen person; the server later holds that answer as 12.
            Tap(host, "StackLayout \"Ok\"");
            host.Run("wait");
            Tap(host, "Done");
            // The section's icon changes to survey_complete.png once all its required answers are
            // in.
            Assert.Contains("General\" (survey_complete.png)", host.Run("wait"));

            // An issue ticked and unticked again: the condition that holds the same value keeps it.
            for (int i = 0; i < 2; i++)
            {
                Tap(host, "General");
                host.Run("wait");
                After(host, "Which issues", 2, "tap");
                Tap(host, "Done");
                host.Run("wait");
            }

            Tap(host, "Evidence");
            host.Run("wait");
            Tap(host, "Take Picture");
            host.Run("wait");
            Tap(host, "Add Comment");
            host.Run("wait");
            Type(host, "CustomEditor", "North wall crack");
            Tap(host, "StackLayout \"Ok\"");
            host.Run("wait");
            Tap(host, "Find Document");
            host.Run("wait");
            Tap(host, "Add Comment");
            host.Run("wait");
            Type(host, "CustomEditor", "Ground floor");
            Tap(host, "StackLayout \"Ok\"");
            host.Run("wait");
            Tap(host, "Create Signature");
            host.Run("wait");
            // Accept with nothing drawn gives an alert; the strokes are then typed into the
            // signature pad as x,y points.
            Assert.Contains("-- alert \"No Signature Found\"", Tap(host, "Accept"));
            Tap(host, "AlertButton \"Ok\"");
            Type(host, "Sign Here", "10,10 60,40 120,20");
            Tap(host, "Accept");
            Assert.Contains("Signature Saved", host.Run("wait"));
            // Tapping the link makes the host report the opened address instead of leaving the
            // app.
            Assert.Contains("-- opened https://example.com/manual", Tap(host, "Open the site manual"));
            Tap(host, "Create Work Order");
            // Create Work Order opens the work-order tab; Cancel returns to the survey without
            // making one.
            Assert.StartsWith("== WorkOrderTab", host.Run("wait"));
            Tap(host, "EnhancedButton \"Cancel\"");
            host.Run("wait");
            // These further questions stay hidden until shown; in the server data they are
            // questions 41 and 42.
            Tap(host, "Show Additional Questions");
            // 3.256 typed here comes back as 3.25, so the field keeps two decimals and drops the
            // third digit rather than rounding.
            After(host, "What pressure", 2, "type", "3.256");
            After(host, "comment on the readings", 2, "type", "Steady");
            Tap(host, "Done");
            host.Run("wait");
            Tap(host, "StackLayout \"Complete\"");
            Tap(host, "AlertButton \"Complete\"");
            // The record's list now counts one Site Inspection instance.
            Assert.Contains("Site Inspection | 1", host.Run("wait"));

            var data = _fixture.Store.Data;
            // Other tests share the fixture's store, so the instance is picked by survey 101,
            // record 1002 and the Sunny weather answer.
            var instance = data.SurveyInstances.Single(i => (int)i["SurveyId"] == 101 && (int)i["ModuleContentId"] == 1002 && Answer(i, 1) == "Sunny");
            Assert.NotNull((string)instance["Completed"]);
            // The completing user is stored as id 12.
            Assert.Equal(12, (int)instance["CompletedByUserId"]);
            Assert.Equal("All fine", Answer(instance, 2));
            Assert.Equal(12m, decimal.Parse(Answer(instance, 3)));
            Assert.StartsWith("2024-06-01", Answer(instance, 4));
            Assert.Equal("32", Answer(instance, 5));
            // Answer collects every array-valued property of question 6's answer rows and joins
            // their Value fields: options 31 and 33 were ticked, and the loop's two taps on the
            // middle option left it out, giving "31,33".
            Assert.Equal("31,33", Answer(instance, 6));
            Assert.Equal("32", Answer(instance, 7));
            Assert.StartsWith("2024-05-01", Answer(instance, 8));
            Assert.NotEmpty(Answer(instance, 9));
            Assert.Equal("site@example.com", Answer(instance, 10));
            Assert.Equal("5550102030", Answer(instance, 11));
            Assert.Equal("12", Answer(instance, 12));
            Assert.Contains(", ", Answer(instance, 13));
            Assert.Equal(3.25m, decimal.Parse(Answer(instance, 41)));
            Assert.Equal("Steady", Answer(instance, 42));
            // A document answer's value is the id of the uploaded document, so Document matches on
            // DocumentId.
            JObject Document(int questionId) => data.Documents.Single(d => (string)d["DocumentId"] == Answer(instance, questionId));
            Assert.Equal("North wall crack", (string)Document(14)["Summary"]);
            Assert.Equal("plan.pdf", (string)Document(15)["Name"]);
            Assert.Equal("Ground floor", (string)Document(15)["Summary"]);
            Assert.Contains("Signature", (string)Document(16)["Name"]);
            // Every uploaded answer row carries a server-assigned id: none is 0 and none repeats.
            var ids = instance.SelectTokens("AnswerContents[*].AnswerContentId").Select(t => (int)t).ToList();
            Assert.DoesNotContain(0, ids);
            Assert.Equal(ids.Count, ids.Distinct().Count());
        }

        /// <summary>Site Visit's questions answered one by one, the damage question last (Previous back to it).</summary>
        static void AnswerSiteVisit(Host host, int damaged)
        {
            Tap(host, "Visit");
            host.Run("wait");
            Tap(host, "Next");
            Type(host, "Answer Here", "office@example.com");
            Tap(host, "Next");
            Tap(host, "Next");
            Type(host, "Answer Here", "Ben Okafor");
            // Three Nexts, with the email and name typed on the way, reach the last question;
            // three Previous taps return to the damage picker, which is the first question.
            for (int i = 0; i < 3; i++)
                Tap(host, "Previous");
            // Number finds the picker's element number so that pick can address it; index 1
            // answers No, which keeps the description hidden.
            host.Run($"pick {Number(host, "BindablePicker")} {damaged}");
            Tap(host, "Done");
            host.Run("wait");
        }

        [Fact]
        public void EmailAndPhoneAreCheckedAndTheDamageRuleShowsAndRequiresTheDescription()
        {
            var host = NewInstance("Site Visit");
            Tap(host, "Visit");
            // The page counter shows four questions while the damage answer is not Yes.
            Assert.Contains("\"1/4\"", host.Run("wait"));
            Assert.Contains("\"2/4\"", Tap(host, "Next"));
            // Next with an empty email raises an alert and stays on the question.
            Assert.Contains("invalid Email Address. Must be in the _@_._ form.", Tap(host, "Next"));
            Tap(host, "AlertButton \"Ok\"");
            // A bad value typed in shows the inline message, capitalised, while Next still refuses
            // with the alert.
            Assert.Contains("Invalid Email Address. Must be in the _@_._ form.", Type(host, "Answer Here", "someone@"));
            Assert.Contains("invalid Email Address", Tap(host, "Next"));
            Tap(host, "AlertButton \"Ok\"");
            Type(host, "Answer Here", "office@example.com");
            Assert.Contains("Phone number for a follow-up call", Tap(host, "Next"));
            Assert.Contains("Invalid Phone number format.", Type(host, "Answer Here", "555"));
            Assert.Contains("invalid Phone number format. Must be in the (xxx) xxx-xxxx form.", Tap(host, "Next"));
            Tap(host, "AlertButton \"Ok\"");
            // Ten digits are reformatted in the field as (555) 010-4040.
            Assert.Contains("= \"(555) 010-4040\"", Type(host, "Answer Here", "5550104040"));
            Assert.Contains("Inspector's name", Tap(host, "Next"));
            Type(host, "Answer Here", "Ben Okafor");
            for (int i = 0; i < 3; i++)
                Tap(host, "Previous");

            // Yes shows the description and makes it required: left empty, the survey cannot be completed.
            Assert.Contains("\"1/5\"", host.Run($"pick {Number(host, "BindablePicker")} 0"));
            // Picking Yes raised the counter to five, and Next now reaches the description.
            Assert.Contains("Describe the damage.", Tap(host, "Next"));
            Tap(host, "Done");
            var screen = host.Run("wait");
            // While the required description is empty, Complete stays disabled and the section
            // keeps its active icon.
            Assert.Contains("StackLayout \"Complete\" (disabled)", screen);
            Assert.Contains("Visit\" (survey_active.png)", screen);

            // No hides it again; every required answer is in.
            Tap(host, "Visit");
            host.Run("wait");
            // Index 1 takes the counter back to four.
            Assert.Contains("\"1/4\"", host.Run($"pick {Number(host, "BindablePicker")} 1"));
            Assert.Contains("Who should get the report?", Tap(host, "Next"));
            Tap(host, "Done");
            screen = host.Run("wait");
            // Only the part of the screen before the menu is checked, so no control on the page
            // itself is disabled.
            Assert.DoesNotContain("(disabled)", screen.Substring(0, screen.IndexOf("-- menu")));
            Assert.Contains("Visit\" (survey_complete.png)", screen);
        }

        [Fact]
        public void SharingNeedsARecipientAndDeletingRemovesTheInstanceOnTheDeviceAndTheServer()
        {
            var host = NewInstance("Site Visit");
            AnswerSiteVisit(host, 1);
            Tap(host, "StackLayout \"Complete\"");
            // Yes & Share completes the instance and opens the email page for the share.
            Tap(host, "Yes & Share");
            Assert.StartsWith("== EnterEmailAddressPage", host.Run("wait"));
            // Send with no recipient added is refused with an alert.
            Assert.Contains("-- alert \"Share Failed\" \"No recipients have been entered", Tap(host, "StackLayout \"Send\""));
            Tap(host, "AlertButton \"Ok\"");
            // After the XLS and Switch taps, the saved share has EmailXLS and Images on and
            // EmailPDF off.
            Tap(host, "XLS");
            Tap(host, "Switch");
            Type(host, "Enter a Subject", "North Depot visit");
            Type(host, "Enter an Email Address", "dana@northwind.example");
            // The typed address counts as a recipient only once Add is tapped.
            Tap(host, "BorderedStackLayout \"Add\"");
            Tap(host, "StackLayout \"Send\"");
            Assert.Contains("-- alert \"Share Complete\"", host.Run("wait"));
            Tap(host, "AlertButton \"Ok\"");

            var data = _fixture.Store.Data;
            // The share is found by its recipient and tied to its instance through
            // SurveyInstanceId.
            var share = data.SurveyShares.Single(s => ((string)s["Recipients"]).Contains("dana@northwind.example"));
            Assert.Equal("North Depot visit", (string)share["Subject"]);
            Assert.True((bool)share["EmailXLS"] && (bool)share["Images"] && !(bool)share["EmailPDF"]);
            var instance = data.SurveyInstances.Single(i => (int)i["SurveyInstanceId"] == (int)share["SurveyInstanceId"]);
            Assert.NotNull((string)instance["Completed"]);

            Tap(host, "Site Visit");
            host.Run("wait");
            // Opens the completed instance from the survey's list so that it can be deleted.
            Tap(host, "(survey_complete.png)");
            host.Run("wait");
            Tap(host, "StackLayout \"Delete\"");
            Tap(host, "AlertButton \"Delete\"");
            // On the device, the survey's count for the record drops to zero.
            Assert.Contains("Site Visit | 0", host.Run("wait"));
            // instance is the object read before the delete, so this passes only if the server
            // store marked that same entry as deleted.
            Assert.True((bool)instance["IsDeleted"]);
        }
    }
}
