namespace BrasaNia
{
    //Any GUI element that we're going ot be attaching an
    //event to, needs an Id
    public enum ControlIds
    {
        /// <summary>
        /// 0 is reserved for controls that have no event attached.
        /// </summary>
        None = 0,
        ButtonReset = 1,
        ButtonHost = 2,
        ButtonJoin = 3,
        TextBoxCommandLine = 4
    };
}
