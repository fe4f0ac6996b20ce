namespace NntpApp.controls
{
    public enum XToolbarStyle
    {
        /// <summary>
        /// Image on the top and label below the image - like Macs image toolbar
        /// </summary>
        ImageTop,
        ImageLeft,
        ImageRight,
        Link,
        Config,
        Check,
        Custom
    }
}
