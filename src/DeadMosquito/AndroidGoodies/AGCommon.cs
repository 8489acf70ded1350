namespace DeadMosquito.AndroidGoodies
{
    /// <summary>
    /// <seealso href="https://developer.android.com/reference/android/graphics/Bitmap.CompressFormat"/>
    /// <para>Bitmap Compress Formats</para>
    /// </summary>
    public enum ImageFormat
    {
        PNG,
        JPEG
    }

    /// <summary>
    /// <para>Result table size. Any image larger be will resized with ratio kept. This is to avoid out of memory</para>
    /// When choose <see cref="Original"/> no resize will be performed
    /// </summary>
    public enum ImageResultSize
    {
        /// <summary>
        /// Each value is the size limit, so an int cast gives it directly. 0 means no resizing.
        /// </summary>
        Original = 0,
        Max256 = 256,
        Max512 = 512,
        Max1024 = 1024,
        Max2048 = 2048
    }

    /// <summary>
    /// <para>Dialogs theme. Use default for the device theme </para>
    /// </summary>
    public enum AGDialogTheme
    {
        /// <summary>
        /// -1 keeps Default apart from the explicit Light (0) and Dark (1) values.
        /// </summary>
        Default = -1,
        Light = 0,
        Dark = 1
    }
}
