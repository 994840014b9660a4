internal interface IConfigurable
{
    void SetConfiguration(LockSettings settings);
}
