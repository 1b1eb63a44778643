namespace fub
{
    /// <summary>
    /// What both window.external objects have: external (a tab's page) and externalEx (the one
    /// page scripts get through unsafeObjects).
    /// </summary>
    public interface IExternalObject
    {
        event Common.fubRequestDataEventHandler AddSearchProviderEvent;
        event Common.fubRequestDataEventHandler GetUnsafeObjectsEvent;
        void consolelog(object msg);
    }
}
