/*
 * Serializable counter whose ShouldNotify reports true on each multiple of countToNotify.
 */
using UnityEngine;
using System;

using Valtelor;

namespace Valtelor {
    [Serializable]
    public class Prompt {
        public int count = 0;
        public string notification = String.Empty;
        public int countToNotify = 1;

        public Prompt () {
        }

        public bool ShouldNotify() {
            bool notify = false;
            // With countToNotify 3, counts 0, 3 and 6 notify, so a fresh prompt notifies at once;
            // a value of zero or less never notifies and avoids modulo by zero.
            if (countToNotify > 0 && count % countToNotify == 0) {
                notify = true;
            }
            return notify;
        }
    }
}
