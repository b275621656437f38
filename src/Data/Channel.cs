/*
 * Lists the channel choices A, B and Buffer as an enumeration.
 */
using ECUTesterSoftware.Files.Internal;
using ECUTesterSoftware.I18N;
using System;
using System.Windows;
using ECUTesterSoftware.Files;
using Newtonsoft.Json;

namespace ECUTesterSoftware.Data
{
    #region Channels

    public enum Channel
    {
        A,
        B,
        Buffer,
    }

    #endregion
}
