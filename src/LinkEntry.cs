/// <summary>
/// Plain data holder for one link: an id, name, URL, destination, enabled flag and password. Each
/// is exposed through a get/set method pair that reads or writes its backing field with no checks.
/// Until the setters run, the strings are null, the id is zero and enabled is false.
/// </summary>
public sealed class LinkEntry
{
    int id;
    string name;
    string url;
    string destination;
    bool enabled;
    string password;

    public LinkEntry()
    {
    }

    public int GetId()
    {
        return this.id;
    }

    public void SetId(int value)
    {
        this.id = value;
    }

    public string GetName()
    {
        return this.name;
    }
    public void SetName(string value)
    {
        this.name = value;
    }

    public string GetUrl()
    {
        return this.url;
    }

    public void SetUrl(string value)
    {
        this.url = value;
    }

    public string GetDestination()
    {
        return this.destination;
    }

    public void SetDestination(string value)
    {
        this.destination = value;
    }

    public bool IsEnabled()
    {
        return this.enabled;
    }

    public void SetEnabled(bool value)
    {
        this.enabled = value;
    }

    public string GetPassword()
    {
        return this.password;
    }

    public void SetPassword(string value)
    {
        this.password = value;
    }
}
