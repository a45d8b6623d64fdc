/*
 * Holds the management console's buttons. Each button pairs a title with an action for clicks; the
 * list is created once, and callers add to it directly.
 */
using System;
using System.Collections.Generic;

namespace Rhythm.Console
{
    /// <summary>
    /// The buttons of the management console.
    /// </summary>
    public class ConsoleManager
    {
        public List<ConsoleButton> Buttons { get; } = new List<ConsoleButton>();
    }

    public class ConsoleButton
    {
        public ConsoleButton(string title, Action onClick)
        {
            Title = title;
            OnClick = onClick;
        }

        public string Title { get; }

        public Action OnClick { get; }
    }
}
