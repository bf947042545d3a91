namespace MonitorBright.Properties
{
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("MonitorBright.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Icon Icon
        {
            get
            {
                return (System.Drawing.Icon)ResourceManager.GetObject("Icon");
            }
        }
    }
}
