/*
 * Checks API's answers to the movie's calls. Each test plays invoke requests through the control
 * and compares the encoded answers. Every test builds a fresh product, so each trial starts with
 * 30 days and 5 runs.
 */
using AxShockwaveFlashObjects;
using Xunit;
using static TrialFlashPlayer.Tests.Movie;

namespace TrialFlashPlayer.Tests
{
    public class ApiTests
    {
        private readonly AxShockwaveFlash control = new AxShockwaveFlash();
        private readonly API api;

        public ApiTests()
        {
            Licence licence = new Licence("test.movie");
            licence.init(NewProduct());
            api = new API(control, licence);
        }

        [Fact]
        public void TrialQueriesAnswerFromTheLicence()
        {
            string[] answers = Play(control, Invoke("isProductActivated"), Invoke("trialDaysLeft"), Invoke("trialRunsLeft"), Invoke("licenceKey"));
            // A fresh trial answers that it is not activated, gives the full 30 days and 5 runs,
            // and returns a null key.
            Assert.Equal(new[] { "<false/>", "<number>30</number>", "<number>5</number>", "<null/>" }, answers);
        }

        [Fact]
        public void ActivateTakesOnlyAStringKeyAndKeepsItWhole()
        {
            // activateProduct with no argument, or with a number, answers null and leaves the
            // product unactivated. A string key activates it and comes back unchanged, with & and
            // < still escaped. deactivateProduct answers true and clears the activation.
            string[] answers = Play(control,
                Invoke("activateProduct"), Invoke("activateProduct", "<number>1</number>"), Invoke("isProductActivated"),
                Invoke("activateProduct", "<string>A&amp;B&lt;C</string>"), Invoke("isProductActivated"), Invoke("licenceKey"),
                Invoke("deactivateProduct"), Invoke("isProductActivated"));
            Assert.Equal(new[] { "<null/>", "<null/>", "<false/>", "<true/>", "<true/>", "<string>A&amp;B&lt;C</string>", "<true/>", "<false/>" }, answers);
        }

        [Fact]
        public void UnknownCallsGoToUnknownCallElseAnswerNull()
        {
            // With no UnknownCall handler, an unknown name answers null; once a handler is added,
            // its return value is sent back as a string.
            Assert.Equal(new[] { "<null/>" }, Play(control, Invoke("rewind")));
            api.UnknownCall += (sender, e) => e.FunctionCall.FunctionName + "?";
            Assert.Equal(new[] { "<string>rewind?</string>" }, Play(control, Invoke("rewind")));
        }
    }
}
