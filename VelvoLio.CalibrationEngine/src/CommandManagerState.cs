namespace VelvoLio.CalibrationEngine
{
    /// <summary>
    /// CommandManager의 상태
    /// </summary>
    public enum CommandManagerState
    {
        /// <summary>여유</summary>
        Idle,

        /// <summary>실행 중</summary>
        Executing,

        /// <summary>응답 처리 중</summary>
        Processing
    }
}
