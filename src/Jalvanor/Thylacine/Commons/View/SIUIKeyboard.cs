/*
 * Delegate type for keyboard notifications that takes no arguments and returns nothing.
 */
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.View
{
    public delegate void KeyboardCallback();
}
