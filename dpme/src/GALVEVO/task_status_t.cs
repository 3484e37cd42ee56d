/*
 * Enumerates task outcome and progress states, numbered 0 (success) through 6 (unknown).
 */
namespace GALVEVO
{
    enum task_status_t
    {
        ELOG_TASK_SUCCESS = 0,
        ELOG_TASK_FAILED,
        ELOG_TASK_CANCELED,
        ELOG_TASK_PAUSE,
        ELOG_TASK_IN_PROGRESS,
        ELOG_TASK_COMPLETE,
        ELOG_TASK_UNKNOWN
    }
}
