/*
 * Builds a CancelCommand of the requested kind by passing untyped arguments to the matching
 * Zenject factory. Every kind expects the worker as args[0]. Task and Hold also expect a Task as
 * args[1]. The arguments are cast directly, so a wrong type throws InvalidCastException and too
 * few arguments throw IndexOutOfRangeException.
 */
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Systems.CommandSystem;
using ModestTree;
using Zenject;

namespace Game.Managers.CancelManager
{
    public class CancelCommandFactory
    {
        private readonly MoveCancelCommand.Factory _moveCancelCommandFactory;
        private readonly TaskCancelCommand.Factory _taskCancelCommandFactory;
        private readonly HoldCancelCommand.Factory _holdCancelCommandFactory;
        private readonly ManyWorkerCancelCommand.Factory _manyWorkerCancelCommandFactory;
        private readonly AdditionalWorkerCancelCommand.Factory _additionalWorkerCancelCommandFactory;
        private readonly UncancelCommand.Factory _uncancelCommandFactory;

        public CancelCommandFactory(MoveCancelCommand.Factory moveCancelCommandFactory,
            TaskCancelCommand.Factory taskCancelCommandFactory,
            HoldCancelCommand.Factory holdCancelCommandFactory,
            ManyWorkerCancelCommand.Factory manyWorkerCancelCommandFactory,
            AdditionalWorkerCancelCommand.Factory additionalWorkerCancelCommandFactory, UncancelCommand.Factory uncancelCommandFactory)
        {
            _moveCancelCommandFactory = moveCancelCommandFactory;
            _taskCancelCommandFactory = taskCancelCommandFactory;
            _holdCancelCommandFactory = holdCancelCommandFactory;
            _manyWorkerCancelCommandFactory = manyWorkerCancelCommandFactory;
            _additionalWorkerCancelCommandFactory = additionalWorkerCancelCommandFactory;
            _uncancelCommandFactory = uncancelCommandFactory;
        }

        /// <summary>
        /// Example: Create(ECancelCommandType.Task, worker, task) reaches the Task branch and
        /// returns a TaskCancelCommand for that worker and task. Extra arguments beyond those read
        /// are ignored.
        /// </summary>
        public CancelCommand Create(ECancelCommandType type, params object[] args)
        {
            switch (type)
            {
                case ECancelCommandType.Move:
                {
                    return _moveCancelCommandFactory.Create((IWorker) args[0]);
                }
                case ECancelCommandType.Task:
                {
                    return _taskCancelCommandFactory.Create((IWorker) args[0], (Task) args[1]);
                }
                case ECancelCommandType.Hold:
                {
                    // Hold takes the same argument layout as Task: worker first, then task.
                    return _holdCancelCommandFactory.Create((IWorker) args[0], (Task) args[1]);
                }
                case ECancelCommandType.ManyWorker:
                {
                    return _manyWorkerCancelCommandFactory.Create((IWorker) args[0]);
                }
                case ECancelCommandType.AdditionalWorker:
                {
                    return _additionalWorkerCancelCommandFactory.Create((IWorker) args[0]);
                }
                case ECancelCommandType.Uncancel:
                {
                    return _uncancelCommandFactory.Create((IWorker) args[0]);
                }
            }

            // Reached only for an ECancelCommandType value with no case above, such as an
            // out-of-range int cast to the enum.
            throw Assert.CreateException("Code should not be reached");
        }
    }
}
