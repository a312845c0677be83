namespace JalneTix
{
    /// <summary>
    /// Font Awesome glyphs the views show as text.
    /// </summary>
    public static class FontAwesome
    {
        public const string FAPlus = "\uf067";
        public const string FAArrowLeft = "\uf060";
        public const string FAArrowRight = "\uf061";
        public const string FACalendar = "\uf073";
        public const string FATrash = "\uf1f8";
    }
}
