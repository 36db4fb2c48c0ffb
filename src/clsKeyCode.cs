namespace torvaBex
{
    public static class clsKeyCode
    {
        /// <summary>The installation's key code setting, empty by default.</summary>
        public static string GetKeyCode()
        {
            return mdRegistry.mdRegGetLocalMachineString("KeyCode", "");
        }
    }
}
