sealed internal class NativeEntry {
    private nint handle;
    private string name;
    private uint id; 
    private string description; 
    private bool enabled; 
    public NativeEntry() {
    }
    /// <summary>
    /// Stores a native handle. This class never opens or releases it.
    /// </summary>
    public nint Handle() {
        return handle;
    }
    public void Handle(nint value) {
        handle = value;
    }
    public string Name() {
        return name;
    }
    public void Name(string value) {
        name = value;
    }
    public uint Id() {
        return this.id;
    }
    public void Id(uint value) {
        this.id = value;
    }
    public string Description() {
        return this.description;
    }
    public void Description(string value) {
        this.description = value;
    }
    public bool Enabled() {
        return this.enabled;
    }
    public void Enabled(bool value) {
        this.enabled = value;
    }
    /// <summary>
    /// Shows the name, which may be null if it was never set.
    /// </summary>
    public override string ToString() {
        return Name();
    }
}
