using System;

/// <summary>
/// Marks a LocalUser field that the cloud sync stores under CloudKey, with how each side wins.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class CloudSyncFlagAttribute : Attribute
{
    public string CloudKey { get; set; }
    public CloudSyncMode UploadMode { get; set; }
    public CloudSyncMode DownloadMode { get; set; }
}
