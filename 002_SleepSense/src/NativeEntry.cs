/// <summary>
/// Plain holder for a native handle plus a name, a numeric id, a description and an enabled flag.
/// Each property reads or writes its backing field directly, and ToString returns Name, which can
/// be null.
/// </summary>
sealed internal class NativeEntry {
    private nint handle;
    private string name;
    private uint id; 
    private string description; 
    private bool enabled; 
    public NativeEntry() {
    }
    public nint Handle {
        get { return handle; }
        set { handle = value; }
    }
    public string Name {
        get { return name; }
        set { name = value; }
    }
    public uint Id {
        get { return this.id; }
        set { this.id = value; }
    }
    public string Description {
        get { return this.description; }
        set { this.description = value; }
    }
    public bool Enabled {
        get { return this.enabled; }
        set { this.enabled = value; }
    }
    public override string ToString() {
        return Name;
    }
}
