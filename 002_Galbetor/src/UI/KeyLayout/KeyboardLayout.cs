namespace Galbetor.UI.KeyLayout
{
    /// <summary>
    /// Keyboard layout ids, as the device service reports them in "deviceMode" (K300) and as the
    /// views compare them.
    /// </summary>
    public static class KeyboardLayout
    {
        public const int Standard104 = 104;
        public const int Standard105 = 105;
        public const int Standard106 = 106;
        public const int Standard107 = 107;
        public const int Standard108 = 108;
    }
}
