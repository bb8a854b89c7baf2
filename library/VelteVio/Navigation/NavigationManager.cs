/*
 * Drives screen navigation among registered panels, keeping a stack of visited panels whose top is
 * the current page and running requests one at a time through a queue. NavigateTo and NavigateBack
 * each wrap an operation in a Promise and enqueue it; only the queue head runs, in
 * ExecuteNavigation, and AfterNavigationOperation dequeues it and starts the next. Panels whose
 * HidePrevious is false act as popups: entering one leaves the panel below untouched. A full page
 * entered over a popup, or a back step with more than one history entry, goes through
 * ExitCurrentPanel and ReprocessHistory to exit or re-enter the panels down to the nearest full
 * page. Start, Middle and End transition events bracket each change.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VelteVio.Foundation.Async;

namespace VelteVio.Navigation
{
    /// <summary>
    /// Carries the page IDs of a transition; on a same-page request both IDs are equal.
    /// </summary>
    public sealed class TransitionEventArgs : EventArgs
    {
        public readonly string FromID;
        public readonly string ToID;

        public TransitionEventArgs(string from, string to)
        {
            FromID = from;
            ToID = to;
        }
    }

    public class NavigationManager
    {
        /// <summary>
        /// Reported by CurrentPage while history is empty; the constructor adds no panel under this
        /// key.
        /// </summary>
        public const string EmptyPageID = "EMPTY";

        /// <summary>
        /// Target of NavigateBack when history holds one entry or none, so a back step there
        /// becomes a forward navigation to this panel.
        /// </summary>
        public readonly string onEmptyHistoryID;
        public readonly Dictionary<string, IPanel> panelsMap = new Dictionary<string, IPanel>();
        /// <summary>
        /// The head is the operation in progress and stays queued until AfterNavigationOperation
        /// dequeues it.
        /// </summary>
        private Queue<NavigationOperation> navigationQueue = new Queue<NavigationOperation>();
        /// <summary>
        /// Forward navigation pushes a panel only after its OnEnter resolves; only a back step
        /// pops.
        /// </summary>
        private Stack<IPanel> history = new Stack<IPanel>();

        public NavigationManager(string defaultPanelID, params IPanel[] panels)
        {
            bool defaultFound = false;
            if (panels == null)
                throw new NullReferenceException("Panels can't be null.");

            // Panels with a null ID are skipped, and a duplicate ID makes Dictionary.Add throw.
            foreach (IPanel p in panels)
            {
                if (p.ID != null)
                {
                    panelsMap.Add(p.ID, p);
                    defaultFound = defaultFound || p.ID == defaultPanelID;
                }
            }

            // Falls back to whichever key the dictionary enumerates first when the default ID is
            // not registered.
            if (defaultFound)
                onEmptyHistoryID = defaultPanelID;
            else if (panelsMap.Count > 0)
                onEmptyHistoryID = panelsMap.First().Key;
            else
                throw new ArgumentException("No panels found");

            // These logging handlers stay subscribed, so each event has at least one handler from
            // construction on.
            StartTransition += (sender, e) => Console.WriteLine("[NAV] StartTransition {0}=>{1}", e.FromID, e.ToID);
            MiddleTransition += (sender, e) => Console.WriteLine("[NAV] MiddleTransition {0}=>{1}", e.FromID, e.ToID);
            EndTransition += (sender, e) => Console.WriteLine("[NAV] EndTransition {0}=>{1}", e.FromID, e.ToID);
        }

        public string CurrentPage
        {
            get { return history.Count > 0 ? history.Peek().ID : EmptyPageID; }
        }

        public event EventHandler<TransitionEventArgs> StartTransition;
        public event EventHandler<TransitionEventArgs> MiddleTransition;
        public event EventHandler<TransitionEventArgs> EndTransition;

        /// <summary>
        /// A stack's enumeration runs top-first, so it is reversed before rebuilding: the copy keeps
        /// the current page on top.
        /// </summary>
        public Stack<IPanel> GetHistory()
        {
            return new Stack<IPanel>(history.Reverse());
        }

        public void SetHistory(Stack<IPanel> history)
        {
            // Reversed for the same reason as in GetHistory, so the given stack's top becomes the
            // current page; the panels themselves are shared, not copied.
            this.history = new Stack<IPanel>(history.Reverse());
        }

        public Promise NavigateTo(string pageID, INavigationParameters navigationParameters = null, bool ignoreParams = true)
        {
            Console.WriteLine("[NAV] NavigateTo: {0}", pageID, CurrentPage);

            // When the Promise runs its executor, a queue count of 1 means nothing else was
            // running, so this operation starts at once; otherwise it waits until earlier ones
            // call AfterNavigationOperation.
            return new Promise((Action resolve, Action<Exception> reject) =>
            {
                navigationQueue.Enqueue(new NavigationOperation
                {
                    isBack = false,
                    pageID = pageID,
                    navigationParameters = navigationParameters,
                    ignoreParams = ignoreParams,
                    resolvePromise = resolve,
                    rejectPromise = reject
                });
                if (navigationQueue.Count == 1)
                    ExecuteNavigation(navigationQueue.Peek());
            }, null);
        }

        public Promise NavigateBack()
        {
            Console.WriteLine("[NAV] NavigateBack");

            // Carries no page ID; ExecuteNavigation reads the target from history.
            return new Promise((Action resolve, Action<Exception> reject) =>
            {
                navigationQueue.Enqueue(new NavigationOperation
                {
                    isBack = true,
                    resolvePromise = resolve,
                    rejectPromise = reject
                });
                if (navigationQueue.Count == 1)
                    ExecuteNavigation(navigationQueue.Peek());
            }, null);
        }

        private void ExecuteNavigation(NavigationOperation navOp)
        {
            Console.WriteLine("[NAV] ExecuteNavigation {0} {1} H=[{3}]", navOp.isBack, navOp.pageID, CurrentPage, string.Join(",", history.Select(p => p.ID).ToArray()));

            if (navOp.isBack)
            {
                // With history [Home] and Home as the default, this becomes a same-page request
                // that fires the three events and resolves without entering anything.
                if (history.Count <= 1)
                {
                    // This substitute operation is not the queue head, but
                    // AfterNavigationOperation dequeues the head regardless, so the queue still
                    // advances.
                    ExecuteNavigation(new NavigationOperation
                    {
                        isBack = false,
                        pageID = onEmptyHistoryID,
                        resolvePromise = navOp.resolvePromise,
                        rejectPromise = navOp.rejectPromise
                    });
                }
                else
                {
                    // The argument is read before ExitCurrentPanel pops, so it describes the panel
                    // being left, and both popup flags inside ExitCurrentPanel then match.
                    ExitCurrentPanel(true, !history.Peek().HidePrevious)
                        .Catch(navOp.rejectPromise)
                        .Finally(() => AfterNavigationOperation(navOp, true));
                }
            }
            else
            {
                // Checked before the null test, so with empty history a request for "EMPTY"
                // matches here and resolves, while a null ID falls through to rejection.
                if (navOp.pageID == CurrentPage)
                {
                    Console.WriteLine("[NAV] Same page {0}", navOp.pageID);

                    if (StartTransition != null) StartTransition(this, new TransitionEventArgs(CurrentPage, navOp.pageID));
                    if (MiddleTransition != null) MiddleTransition(this, new TransitionEventArgs(CurrentPage, navOp.pageID));
                    if (EndTransition != null) EndTransition(this, new TransitionEventArgs(CurrentPage, navOp.pageID));

                    AfterNavigationOperation(navOp, true);
                }
                else if (string.IsNullOrEmpty(navOp.pageID))
                {
                    navOp.rejectPromise(new KeyNotFoundException());
                    // Passing false skips the resolve, so the promise stays rejected while the
                    // queue moves on.
                    AfterNavigationOperation(navOp, false);
                }
                else if (!panelsMap.ContainsKey(navOp.pageID))
                {
                    navOp.rejectPromise(new KeyNotFoundException());
                    AfterNavigationOperation(navOp, false);
                }
                else
                {
                    IPanel newPage = panelsMap[navOp.pageID];
                    // With the defaults, null parameters leave the panel's existing ones; passing
                    // ignoreParams false with null clears them.
                    if (navOp.navigationParameters != null || !navOp.ignoreParams)
                        newPage.navigationParameters = navOp.navigationParameters;

                    string startingPage = CurrentPage;
                    // Null while history is empty, since "EMPTY" is not a registered key.
                    IPanel currentPage = panelsMap.ContainsKey(startingPage) ? panelsMap[startingPage] : null;
                    bool isNextPopup = !newPage.HidePrevious;
                    bool isCurrentPopup = currentPage != null && !currentPage.HidePrevious;
                    // A full page, or a popup over a popup, first exits the current panel; a popup
                    // over a full page, or a first page on empty history, only enters.
                    if ((!isNextPopup || isCurrentPopup) && history.Count > 0)
                    {
                        if (StartTransition != null)
                            StartTransition(this, new TransitionEventArgs(startingPage, newPage.ID));
                        ExitCurrentPanel(false, isNextPopup)
                            .Then(() =>
                            {
                                Console.WriteLine("[NAV] After Exit previous {0}", history.Peek().ID);
                                if (MiddleTransition != null)
                                    MiddleTransition(this, new TransitionEventArgs(startingPage, newPage.ID));

                                // A failing OnEnter skips the push and EndTransition, so history
                                // keeps its previous top.
                                return newPage.OnEnter().Then(() =>
                                {
                                    Console.WriteLine("[NAV] After Enter {0}", newPage.ID);
                                    history.Push(newPage);
                                    if (EndTransition != null)
                                        EndTransition(this, new TransitionEventArgs(startingPage, newPage.ID));
                                });
                            })
                            .Catch(navOp.rejectPromise)
                            .Finally(() =>
                            {
                                Console.WriteLine("[NAV] Finally 2");
                                // Finally runs on failure too, so the queue always advances. A
                                // rejected exit or enter has already rejected the caller's promise,
                                // which the first settlement keeps.
                                AfterNavigationOperation(navOp, true);
                            });
                    }
                    else
                    {
                        if (StartTransition != null)
                            StartTransition(this, new TransitionEventArgs(startingPage, newPage.ID));
                        if (MiddleTransition != null)
                            MiddleTransition(this, new TransitionEventArgs(startingPage, newPage.ID));
                        // The panel below is not exited because a popup renders on top of it.
                        newPage.OnEnter().Then(() =>
                            {
                                Console.WriteLine("[NAV] After Enter (is popup) {0}", newPage.ID);
                                history.Push(newPage);
                                if (EndTransition != null)
                                    EndTransition(this, new TransitionEventArgs(startingPage, newPage.ID));
                            })
                            .Catch(navOp.rejectPromise)
                            .Finally(() =>
                            {
                                Console.WriteLine("[NAV] Finally popup");
                                AfterNavigationOperation(navOp, true);
                            });
                    }
                }
            }
        }

        private Promise ExitCurrentPanel(bool isBack, bool isNextPopup)
        {
            string startingPage = CurrentPage;
            // Back pops before OnExit, so the left panel is gone from history when
            // ReprocessHistory walks it; forward only peeks and the panel stays in history beneath
            // the new one.
            IPanel toExit = isBack ? history.Pop() : history.Peek();
            bool isCurrentPopup = !toExit.HidePrevious;

            return toExit.OnExit().Then(() =>
            {
                Console.WriteLine("[NAV] After Exit of {0}. icp:{1}, ib:{2}, inp:{3}", toExit.ID, isCurrentPopup, isBack, isNextPopup);

                // Forward popup over popup, or full page over full page, needs nothing beyond
                // exiting the top panel.
                if ((!isBack && isCurrentPopup && isNextPopup)
                    || (!isBack && !isCurrentPopup && !isNextPopup))
                {
                    if (isBack)
                    {
                        if (MiddleTransition != null) MiddleTransition(this, new TransitionEventArgs(startingPage, CurrentPage));
                        if (EndTransition != null) EndTransition(this, new TransitionEventArgs(startingPage, CurrentPage));
                    }

                    Console.WriteLine("[NAV] Done {0} {1}", isCurrentPopup, isBack);
                    return Promise.Fulfilled(null);
                }
                // A full page over a popup also exits each panel the popup covered, down to the
                // first full page.
                else if ((!isBack && isCurrentPopup && !isNextPopup)
                    || (isBack && isCurrentPopup && isNextPopup)
                    || (isBack && !isCurrentPopup && isNextPopup)
                    || (isBack && isCurrentPopup && !isNextPopup)
                    || (isBack && !isCurrentPopup && !isNextPopup))
                {
                    return ReprocessHistory(toExit, isBack, startingPage);
                }
                else
                {
                    // Covers a forward popup over a full page, which ExecuteNavigation routes to
                    // its enter-only branch.
                    return Promise.Fulfilled(null);
                }
            });
        }

        private Promise ReprocessHistory(IPanel leftPanel, bool isBack, string startingPage)
        {
            // Pushing while history enumerates top-first reverses the order, so the full page
            // comes out first. Example: history top-first [P2 popup, P1 popup, F page, X]; forward
            // from P2 collects P1 and F and exits F then P1, while back after popping P2 re-enters
            // F then P1.
            Stack<IPanel> tempStack = new Stack<IPanel>();
            foreach (IPanel p in history)
            {
                // On back the left panel is already popped, so nothing is skipped. Forward, skipping
                // compares IDs, so another history entry with the same ID as leftPanel is also left out.
                if (isBack || p.ID != leftPanel.ID) tempStack.Push(p);
                // The first full page found is included and ends the walk; if there is none, the
                // whole history is taken.
                if (p.HidePrevious) break;
            }

            // All StartTransition events fire before any panel is re-entered.
            if (isBack)
            {
                foreach (IPanel p in tempStack)
                {
                    if (StartTransition != null) StartTransition(this, new TransitionEventArgs(startingPage, p.ID));
                }
            }

            foreach (IPanel p in tempStack)
                Console.WriteLine("[NAV] TempStack element: {0}", p.ID);

            // Each factory calls OnEnter or OnExit only when invoked, and they are handed over in
            // tempStack order, bottom panel first.
            return Promise.Sequence(tempStack
                .Select<IPanel, Func<Promise>>(p => () =>
                {
                    Console.WriteLine("[NAV] Sequence {0}", p.ID);
                    if (MiddleTransition != null && isBack) MiddleTransition(this, new TransitionEventArgs(startingPage, p.ID));

                    if (isBack)
                    {
                        return p.OnEnter().Then(() =>
                        {
                            Console.WriteLine("[NAV] After OnEnter {0}", p.ID);
                            if (EndTransition != null && isBack) EndTransition(this, new TransitionEventArgs(startingPage, p.ID));
                        });
                    }
                    else
                    {
                        return p.OnExit().Then(() =>
                        {
                            Console.WriteLine("[NAV] After OnExit {0}", p.ID);
                        });
                    }
                }));
        }

        /// <summary>
        /// ExecuteNavigation can call this synchronously for same-page or unknown-ID requests, so a
        /// run of such requests is worked through by mutual recursion.
        /// </summary>
        private void AfterNavigationOperation(NavigationOperation navOp, bool resolve)
        {
            Console.WriteLine("[NAV] AfterNavigationOperation {0} {1} H=[{2}]", navOp.isBack, navOp.pageID, string.Join(",", history.Select(p => p.ID).ToArray()));
            if (resolve) navOp.resolvePromise();

            navigationQueue.Dequeue();

            if (navigationQueue.Count > 0)
                ExecuteNavigation(navigationQueue.Peek());
        }

        public int AddIPanel(IPanel panel)
        {
            // Adds or replaces by ID and silently ignores a null panel or null ID; history entries
            // keep referring to any replaced instance.
            if (panel != null && panel.ID != null) panelsMap[panel.ID] = panel;
            return panelsMap.Count;
        }

        /// <summary>
        /// One queued request; pageID and parameters are left unset for back operations.
        /// </summary>
        private class NavigationOperation
        {
            public bool isBack;
            public string pageID;
            public INavigationParameters navigationParameters;
            public bool ignoreParams;
            public Action resolvePromise;
            public Action<Exception> rejectPromise;
        }
    }
}
