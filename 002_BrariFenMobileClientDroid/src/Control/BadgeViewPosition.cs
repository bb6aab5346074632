namespace BrariFen.Mobile.Client.Droid.Control
{
    /// <summary>
    /// Specify the position (This enumeration is part of an analog android.graphics.Gravity)
    /// </summary>
    public enum BadgeViewPosition : int
    {
        #region HorizontalGravity
        /// <summary>
        /// The scalable area pulled to the top left corner
        /// </summary>
        TopLeft = 1,
        /// <summary>
        /// The scalable area pulled to the top right corner
        /// </summary>
        TopRight = 2,
        #endregion

        #region VerticalGravity
        /// <summary>
        /// The scalable area pulled to the bottom left corner
        /// </summary>
        BottomLeft = 3,
        /// <summary>
        /// The scalable area pulled to the bottom right corner
        /// </summary>
        BottomRight = 4,
        #endregion

        #region AbsoluteGravity
        /// <summary>
        /// The scalable area is placed in the center
        /// </summary>
        Center = 5,
        #endregion
    }
}
