namespace View {

    /// <summary>
    /// Phase of a camera gesture: START when it begins, ACTIVE for each new value, END when it is
    /// released.
    /// </summary>
    public enum CameraControlEvent {
        START,
        ACTIVE,
        END
    }
}
