/*
 * Tests NavigationManager against three Panel stubs that all write into one shared log, beside the
 * start, middle and end transition events. Each test drives NavigateTo and NavigateBack, then
 * checks the order of log entries and CurrentPage. home and game hide what is under them and act
 * as pages, while menu does not and acts as a popup. The stubs return already settled promises, so
 * Then and Catch callbacks run before the asserts unless a panel is set to Hold. xUnit builds a
 * new instance of the class for each test, so every test starts from an empty log and a new
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelteVio.Foundation.Async;
using VelteVio.Navigation;
using Xunit;

namespace Scopa.Tests
{
    public class NavigationTests
    {
        // A game screen: logs its entries and exits; Hold keeps its next OnEnter pending, Fail
        // rejects it.
        class Panel : IPanel
        {
            readonly List<string> log;
            /// <summary>
            /// Set by a held OnEnter to the promise's resolve callback, so that calling it lets the
            /// blocked navigation finish.
            /// </summary>
            public Action Release;
            public bool Hold, Fail;

            public Panel(string id, bool hidePrevious, List<string> log)
            {
                ID = id;
                HidePrevious = hidePrevious;
                this.log = log;
            }

            public string ID { get; set; }
            public bool HidePrevious { get; private set; }
            public INavigationParameters navigationParameters { get; set; }

            public Promise OnEnter()
            {
                log.Add("enter " + ID);
                if (Fail) return new Promise((resolve, reject) => reject(new InvalidOperationException()), null);
                if (!Hold) return Promise.Fulfilled();
                // Clearing the flag holds only one enter, so a later return to this panel settles
                // at once.
                Hold = false;
                return new Promise((resolve, reject) => { Release = resolve; }, null);
            }

            public Promise OnExit()
            {
                log.Add("exit " + ID);
                return Promise.Fulfilled();
            }
        }

        readonly List<string> log = new List<string>();
        readonly Panel home, game, menu;
        readonly NavigationManager nav;

        public NavigationTests()
        {
            home = new Panel("home", true, log);
            game = new Panel("game", true, log);
            menu = new Panel("menu", false, log);
            // The first id is where NavigateBack lands once the history has no page left below the
            // current one, as the last step of the first test shows.
            nav = new NavigationManager("home", home, game, menu);
            nav.StartTransition += (s, e) => log.Add("start " + e.FromID + ">" + e.ToID);
            nav.MiddleTransition += (s, e) => log.Add("middle " + e.FromID + ">" + e.ToID);
            nav.EndTransition += (s, e) => log.Add("end " + e.FromID + ">" + e.ToID);
        }

        [Fact]
        public void PagePopupBackAndBackToDefault()
        {
            nav.NavigateTo("game");
            nav.NavigateTo("menu");
            Assert.Equal(new[] {
                "start EMPTY>game", "middle EMPTY>game", "enter game", "end EMPTY>game",
                "start game>menu", "middle game>menu", "enter menu", "end game>menu" }, log);

            log.Clear();
            // Leaving a popup exits it before the start event, and the page beneath is entered
            // again.
            nav.NavigateBack();
            Assert.Equal(new[] { "exit menu", "start menu>game", "middle menu>game", "enter game", "end menu>game" }, log);
            Assert.Equal("game", nav.CurrentPage);

            log.Clear();
            bool done = false;
            nav.NavigateBack().Then(() => done = true);
            // Going back from the only page logs the page's exit between the start and middle
            // events and lands on the default "home".
            Assert.Equal(new[] { "start game>home", "exit game", "middle game>home", "enter home", "end game>home" }, log);
            Assert.Equal("home", nav.CurrentPage);
            Assert.True(done);
        }

        [Fact]
        public void PageOverAPopupExitsThePageUnderIt()
        {
            nav.NavigateTo("game");
            nav.NavigateTo("menu");
            nav.NavigateTo("home");

            // Opening a page on top of a popup still exits the page under the popup, exactly once.
            Assert.Single(log, "exit game");
            Assert.Equal("home", nav.CurrentPage);
        }

        [Fact]
        public void BackFromAPageOverAPopupReentersBoth()
        {
            nav.NavigateTo("game");
            nav.NavigateTo("menu");
            nav.NavigateTo("game");
            log.Clear();
            nav.NavigateBack();

            // The filter keeps "enter" and "exit" lines, since "end" also starts with "e".
            Assert.Equal(new[] { "exit game", "enter game", "enter menu" }, log.Where(l => l.StartsWith("e") && !l.StartsWith("end")));
            Assert.Equal("menu", nav.CurrentPage);
        }

        [Fact]
        public void SamePageResolvesWithTheThreeEvents()
        {
            nav.NavigateTo("game");
            log.Clear();
            bool done = false;
            nav.NavigateTo("game").Then(() => done = true);

            // Going to the current page fires the three events but neither exits nor enters it,
            // and it still resolves.
            Assert.True(done);
            Assert.Equal(new[] { "start game>game", "middle game>game", "end game>game" }, log);
        }

        [Theory]
        [InlineData("nowhere")]
        [InlineData("")]
        [InlineData(null)]
        public void UnknownOrEmptyIdRejectsAndQueueGoesOn(string id)
        {
            Exception error = null;
            nav.NavigateTo(id).Catch(e => error = e);
            nav.NavigateTo("game");

            // An unknown, empty or null id is rejected with KeyNotFoundException, and the next
            // queued navigation still runs.
            Assert.IsType<KeyNotFoundException>(error);
            Assert.Equal("game", nav.CurrentPage);
        }

        [Fact]
        public void FailedEnterRejectsAndQueueGoesOn()
        {
            nav.NavigateTo("game");
            home.Fail = true;
            Exception error = null;
            nav.NavigateTo("home").Catch(e => error = e);
            nav.NavigateTo("menu");

            // The panel's rejection from OnEnter reaches the caller, and the manager goes on to
            // "menu".
            Assert.IsType<InvalidOperationException>(error);
            Assert.Equal("menu", nav.CurrentPage);
        }

        [Fact]
        public void NavigationsAskedDuringOneRunInOrder()
        {
            game.Hold = true;
            nav.NavigateTo("game");
            nav.NavigateTo("menu");
            nav.NavigateBack();
            // While game's enter is held, the two later requests wait in the queue and CurrentPage
            // keeps its starting value "EMPTY".
            Assert.Equal("EMPTY", nav.CurrentPage);

            // Releasing game lets the queued requests run in the order they were made, and the
            // back step returns from menu to game.
            game.Release();
            Assert.Equal(new[] { "enter game", "enter menu", "exit menu", "enter game" }, log.Where(l => l.StartsWith("e") && !l.StartsWith("end")));
            Assert.Equal("game", nav.CurrentPage);
        }

        [Fact]
        public void GetHistorySetHistoryRoundTrip()
        {
            nav.NavigateTo("game");
            nav.NavigateTo("menu");
            Stack<IPanel> saved = nav.GetHistory();
            // The current page sits on top of the returned stack.
            Assert.Same(menu, saved.Peek());
            nav.NavigateBack();

            nav.SetHistory(saved);
            Assert.Equal("menu", nav.CurrentPage);
            // Stack enumeration yields the top first, so the restored history lists the current
            // page and then the one below it.
            Assert.Equal(new[] { "menu", "game" }, nav.GetHistory().Select(p => p.ID));

            // A history the caller builds, oldest pushed first, keeps its top as the current page.
            var built = new Stack<IPanel>();
            built.Push(home);
            built.Push(game);
            nav.SetHistory(built);
            Assert.Equal("game", nav.CurrentPage);
        }
    }
}
