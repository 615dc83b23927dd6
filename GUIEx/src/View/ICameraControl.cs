using UnityEngine;

namespace View {

    /// <summary>
    /// What the camera input devices (CameraInput) drive: each gesture arrives as START, then
    /// ACTIVE with its values, then END.
    /// </summary>
    public interface ICameraControl {

        /// <summary>
        /// Pans: data.x sideways, data.y forward.
        /// </summary>
        void Move(Vector2 data, CameraControlEvent type);

        /// <summary>
        /// Turns around the vertical axis.
        /// </summary>
        void Rotate(float data, CameraControlEvent type);

        /// <summary>
        /// Changes the distance; positive comes closer.
        /// </summary>
        void ChangeHeight(float data, CameraControlEvent type);
    }
}
