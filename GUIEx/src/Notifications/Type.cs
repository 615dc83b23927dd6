using System;
using UnityEngine;

namespace Notifications
{
    /// <summary>
    /// Lists six notification kinds: plain, OK, warning, critical, custom and tutorial.
    /// </summary>
    public enum Type
    {
        DEFAULT,
        OK,
        WARNING,
        CRITICAL,
        CUSTOM,
        TUTOR
    }
}
