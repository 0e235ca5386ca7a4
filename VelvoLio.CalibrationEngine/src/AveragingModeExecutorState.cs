namespace VelvoLio.CalibrationEngine
{
    /// <summary>
    /// AveragingMode의 실행 상태
    /// 취소 절차: CancelRequested → Cancelling → Canceled
    /// </summary>
    public enum AveragingModeExecutorState
    {
        /// <summary>대기 중</summary>
        None,

        /// <summary>실행 중</summary>
        Running,

        /// <summary>취소 요청됨</summary>
        CancelRequested,

        /// <summary>취소 처리 중</summary>
        Cancelling,

        /// <summary>취소 완료</summary>
        Canceled
    }
}
