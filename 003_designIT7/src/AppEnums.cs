namespace designIT7
{
    /// <summary>
    /// The display class and the device detail of the running device, one enum for both: the
    /// spellings that mean the same class share one value.
    /// </summary>
    public enum eDeviceType
    {
        SmallDisplay,
        MediumDisplay,
        LargeDisplay,
        Mac,
        High,
        Phone = SmallDisplay,
        Tablet = MediumDisplay,
        iPad = MediumDisplay,
        Windows = LargeDisplay,
        Desktop = LargeDisplay,
        Monitor = LargeDisplay,
        FullScreen = LargeDisplay
    }

    public enum eCloseJob
    {
        Cancel,
        Save,
        Discard,
        JobNotChanged
    }

    public enum eExpiryReason
    {
        Version,
        CertificationDate
    }

    public class UserInfo
    {
        public bool ShowFastMenu { get; set; } = true;
    }

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public static class EventExtensions
    {
        public static void Invoke<T>(this EventHandler<EventArgs<T>> handler, object sender, T value)
        {
            handler?.Invoke(sender, new EventArgs<T>(value));
        }
    }
}
