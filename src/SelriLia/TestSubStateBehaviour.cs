/*
 * View for the test sub-state: the next and previous buttons raise events that TestSubState
 * listens to, and exit requests TestParamState directly.
 */
using System;
using UnityEngine;

namespace SelriLia
{
    public class TestSubStateBehaviour : BaseStateBehaviour
    {
        /// <summary>
        /// The empty default delegates let the events be raised with no subscriber.
        /// </summary>
        public event Action NextClicked = delegate { };
        public event Action PreviousClicked = delegate { };

        public void OnNextClicked()
        {
            NextClicked();
        }

        public void OnPreviousClicked()
        {
            PreviousClicked();
        }

        public void OnExitClicked()
        {
            SendChangeRequest("TestParamState");
        }
    }
}
