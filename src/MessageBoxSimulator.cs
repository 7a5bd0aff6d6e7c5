/*
 * Simulated IMessageBox used with TestContentSimulator: it shows nothing, records each dialog's
 * message and title in the simulator's shared dictionary, and answers every call with an empty
 * string, as if no button were chosen.
 */
using System;
using System.Collections.Generic;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.model.api.runtime.simulator;

namespace com.sap.nw.nwbc.config
{
    class MessageBoxSimulator : IMessageBox
    {
        /// <summary>
        /// Each construction replaces the shared dictionary, dropping texts recorded earlier.
        /// </summary>
        public MessageBoxSimulator()
        {
            TestContentSimulator.Instance.DialogTexts = new Dictionary<string, string>();
        }
        public string Show(string title, string message, MessageIcon icon, bool preventShutDownOnClosing, string optionalDefaultButton, params string[] buttons)
        {
            var dialogTexts = TestContentSimulator.Instance.DialogTexts;
            // Keyed by message, so a repeated message keeps its first title and adds no duplicate
            // key.
            if (!dialogTexts.ContainsKey(message))
            {
                dialogTexts.Add(message, title);
            }
            return "";
        }

        public string Show(string title, string message, MessageIcon icon, bool preventShutDownOnClosing, string optionalDefaultButton, string choiceId,
            bool permanentlyPersistChoice, bool canChoiseExpire = false, TimeSpan willExpireIn = new TimeSpan(),
            params string[] buttons)
        {
            var dialogTexts = TestContentSimulator.Instance.DialogTexts;
            if (!dialogTexts.ContainsKey(message))
            {
                dialogTexts.Add(message, title);
            }
            return "";
        }

    }
}
