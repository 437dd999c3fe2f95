/*
 * Runs a device operation as a queue of task actors, one at a time, and decides from each task's
 * result whether the whole operation is finished. StartExecution switches to the TaskRunning
 * behaviour and sends ExecuteTask to the first queued actor. Each incoming result is then judged
 * by the chosen TaskExecutionStrategy, which either starts the next queued actor or calls
 * HandleOperationCompleted. RunTask removes each actor from the front of _TaskActors as it starts,
 * so the list holds only tasks not yet started.
 */
using System.Collections.Generic;
using Akka.Actor;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// A Type of <see cref="DeviceOperationActor"/> where the operation is executed based on the <see cref="InitializeDeviceOperation"/>
    /// </summary>
    public abstract class DeviceOperationWithDefinedTaskExecutionActor : DeviceOperationActor
    {
        #region Properties

        /// <summary>
        /// Queue of task actors not yet started, whose front entry runs next; it starts empty.
        /// </summary>
        protected IList<IActorRef> _TaskActors { get; }
        /// <summary>
        /// Fixed at construction; it selects the completion rule used in HandleNetworkActionResult.
        /// </summary>
        protected TaskExecutionStrategy _ExecutionStrategy { get; }

        #endregion

        #region Constructor

        protected DeviceOperationWithDefinedTaskExecutionActor(TaskExecutionStrategy executionStrategy)
        {
            _ExecutionStrategy = executionStrategy;
            _TaskActors = new List<IActorRef>();
        }

        #endregion

        #region Methods

        protected override void StartExecution()
        {
            // The behaviour switches before the first task runs, so every later message is handled
            // by TaskRunning.
            Become(TaskRunning);
            RunNextAvailableTask();
        }

        /// <summary>
        /// Validates the result of each of the Task Actor to check if the operation is completed
        /// </summary>
        /// <param name="actionResultData"></param>
        protected override void HandleNetworkActionResult(INetworkActionResultData actionResultData)
        {
            var success = false;
            // OneMustPass completes on the first Success or when the queue runs out. OneMustFail
            // completes on the first Fail or on a Success with no task left. NoInterrupt completes
            // on any result, and an unlisted strategy leaves success false.
            switch(_ExecutionStrategy)
            {
                case TaskExecutionStrategy.OneMustPass:
                    success = CheckSuccessOnOneStrategy(actionResultData);
                    break;
                case TaskExecutionStrategy.OneMustFail:
                    success = CheckSuccessOnAllStrategy(actionResultData);
                    break;
                case TaskExecutionStrategy.NoInterrupt:
                    success = true;
                    break;
            }

            // False means the next task was started, or the operation stays open.
            if (success)
                HandleOperationCompleted(actionResultData);
        }

        /// <summary>
        /// Runs the specified task actor
        /// </summary>
        /// <param name="taskActor"></param>
        protected virtual void RunTask(IActorRef taskActor)
        {
            // Removes index 0 on the assumption that taskActor is the front entry, as
            // GetNextAvailableTasks returns it.
            _TaskActors.RemoveAt(0);
            _Log?.DebugEvent(LogScenarioEvent.Job, "Running TaskActor {Actor}", taskActor.Path.Name);
            taskActor.Tell(new ExecuteTask());
        }

        /// <summary>
        /// Runs the next available task, if NULL, tasks completed execution
        /// </summary>
        /// <returns></returns>
        private bool RunNextAvailableTask()
        {
            // Returns false when the queue is empty, which the strategies treat as the end of the
            // tasks.
            var actor = GetNextAvailableTasks();
            if (actor == null)
                return false;

            RunTask(actor);
            return true;
        }

        private IActorRef GetNextAvailableTasks()
        {
            // Both a null list and an empty list yield null.
            if (!(_TaskActors?.Count > 0))
                return null;

            return _TaskActors[0];
        }

        private bool CheckSuccessOnOneStrategy(INetworkActionResultData actionResultData)
        {
            var operationCompleted = false;
            _Log?.DebugEvent(LogScenarioEvent.Job, "CheckingResult with {Strategy}", TaskExecutionStrategy.OneMustPass);
            // Example with three tasks where the first fails and the second succeeds: the Fail
            // starts the second task, its Success completes the operation, and the third task
            // never runs.
            if (actionResultData.Status.Equals(NetworkActionStatus.Success))
            {
                _Log?.DebugEvent(LogScenarioEvent.Job, "In {Strategy}, with {Result}, Completing Operation", TaskExecutionStrategy.OneMustPass, actionResultData.Status);
                operationCompleted = true;
            }
            else
            {
                _Log?.DebugEvent(LogScenarioEvent.Job, "In {Strategy}, with {Result}, Checking for next available Task", TaskExecutionStrategy.OneMustPass, actionResultData.Status);
                if (!RunNextAvailableTask())
                {
                    _Log?.DebugEvent(LogScenarioEvent.Job, "In {Strategy}, with {Result}, No next available Task, so completing operating", TaskExecutionStrategy.OneMustPass, actionResultData.Status);
                    operationCompleted = true;
                }
            }

            return operationCompleted;
        }

        private bool CheckSuccessOnAllStrategy(INetworkActionResultData actionResultData)
        {
            var operationCompleted = false;
            _Log?.DebugEvent(LogScenarioEvent.Job, "CheckingResult with {Strategy}", TaskExecutionStrategy.OneMustFail);
            if (actionResultData.Status.Equals(NetworkActionStatus.Fail))
            {
                _Log?.DebugEvent(LogScenarioEvent.Job, "In {Strategy}, with {Result}, Completing Operation", TaskExecutionStrategy.OneMustFail, actionResultData.Status);
                operationCompleted = true;
            }
            else
            {
                _Log?.DebugEvent(LogScenarioEvent.Job, "In {Strategy}, with {Result}, Checking for next available Task", TaskExecutionStrategy.OneMustFail, actionResultData.Status);
                if (!RunNextAvailableTask())
                {
                    // With no task left only Success completes, so a status that is neither
                    // Success nor Fail leaves the operation open.
                    if (actionResultData.Status.Equals(NetworkActionStatus.Success))
                    {
                        _Log?.DebugEvent(LogScenarioEvent.Job, "In {Strategy}, with {Result}, No next available Task, so completing operating", TaskExecutionStrategy.OneMustFail, actionResultData.Status);
                        operationCompleted = true;
                    }
                }
            }

            return operationCompleted;
        }
        #endregion
    }
}
