/// <summary>
/// A named bucket of cloud objects in one scope.
/// </summary>
public class CloudBucket
{
    public CloudBucket(string name, BucketScope scope, HeadParameters headPars)
    {
        Name = name;
        Scope = scope;
        HeadPars = headPars;
    }

    public string Name { get; private set; }
    public HeadParameters HeadPars { get; private set; }
    public BucketScope Scope { get; private set; }

    /// <summary>
    /// A new, unsaved object. The URL template takes the server, app id, bucket name and
    /// "objects" or "objects/{id}".
    /// </summary>
    public CloudObject NewObject()
    {
        string url = Scope == BucketScope.User ? "{0}/api/apps/{1}/users/me/buckets/{2}/{3}" : "{0}/api/apps/{1}/buckets/{2}/{3}";
        return new CloudObject(url, this);
    }
}
