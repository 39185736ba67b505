namespace PickUpThePhone.Phone
{
    public enum PhoneState
    {
        Idle,      // Ничего не происходит
        Ringing,   // Телефон звонит
        Playing,   // Звонок воспроизводится
        Finished,  // Звонок завершён
        /// <summary>
        /// Unlike Finished, the call was never picked up.
        /// </summary>
        Ignored    // Трубка не взята, звук заглушен
    }
}
