/*
 * Declares a delegate signature for sign-in progress events and an enum of sync error identifiers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Sanity.Linq;
using Sanity.Linq.BlockContent;
using simbox_lib;
using System;
using System.Net.Http;
using System.Security.Cryptography;

namespace TELRAVIO.ScenarioCloud
{
    public delegate void SigningInProgressEventHandler(Object sender, SigningInProgressEvntArgs args);

    /// <summary>
    /// No values are set explicitly, so they count up from zero in order: Not_Logged_In is 0 and
    /// Wrong_Checksum is 5.
    /// </summary>
    public enum SyncErrorID
    {
        Not_Logged_In,
        Failed_to_get_collections,
        Failed_to_sync_collection,
        Failed_to_download_attachment,
        Not_Enough_Space,
        Wrong_Checksum
    }
}
