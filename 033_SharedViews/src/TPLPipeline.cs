/*
 * Builds a chain of TPL Dataflow blocks, one per added step, each linked to the block before it
 * and finally to an action block that hands each result to a callback. Each entry in the step list
 * pairs a block with a flag that says whether its output is a Task from an async step, and the
 * next step or the callback reads that flag to decide whether to await its input. Steps must be
 * added in order, then the callback set, then Execute called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace SharedViews
{
    //! Helper class to build TPL async pipeline.
    public class TPLPipeline<TIn, TOut>
    {
        // Order of the steps is very important, this is the "road map" of the pipeline.
        // Need to add processed and unprocessed step at the same time.
        List<(IDataflowBlock, bool)> m_steps = new List<(IDataflowBlock, bool)>();

        /// <summary>
        /// Appends a synchronous step. TLocalIn must match the previous step's output type,
        /// unwrapped from Task if that step was async, or the as cast yields null. The new block's
        /// flag is false because it emits plain values.
        /// </summary>
        public TPLPipeline<TIn, TOut> AddStep<TLocalIn, TLocalOut>(Func<TLocalIn, TLocalOut> stepFunc)
        {
            if (m_steps.Count == 0)
            {
                var firstStep = new TransformBlock<TLocalIn, TLocalOut>(stepFunc);
                m_steps.Add((firstStep, false));
            }
            else
            {
                var nextStep = m_steps.Last();
                if (!nextStep.Item2)
                {
                    var actionStep = new TransformBlock<TLocalIn, TLocalOut>((stepFunc));
                    var sourceBlock = nextStep.Item1 as ISourceBlock<TLocalIn>;
                    sourceBlock.LinkTo(actionStep);
                    m_steps.Add((actionStep, false));
                }
                else
                {
                    // After an async step the input is a Task, so it is awaited before stepFunc
                    // runs. For example, AddStepAsync<string,int> followed by AddStep<int,string>
                    // gives a block that takes Task<int> and emits string.
                    var actionStep = new TransformBlock<Task<TLocalIn>, TLocalOut>(
                        async input => stepFunc(await input));
                    var sourceBlock = nextStep.Item1 as ISourceBlock<Task<TLocalIn>>;
                    sourceBlock.LinkTo(actionStep);
                    m_steps.Add((actionStep, false));
                }
            }
            return this;
        }


        public TPLPipeline<TIn, TOut> AddStepAsync<TLocalIn, TLocalOut>(Func<TLocalIn, Task<TLocalOut>> stepFunc)
        {
            if (m_steps.Count == 0)
            {
                // The async lambda returns TLocalOut, so the block emits the Task itself rather
                // than its awaited value, which is why the flag is true.
                var firstStep = new TransformBlock<TLocalIn, Task<TLocalOut>>(
                    async (input) => { TLocalOut result = await stepFunc(input); return result; });
                m_steps.Add((firstStep, true));
            }
            else
            {
                var nextStep = m_steps.Last();
                if (nextStep.Item2)
                {
                    var actionStep = new TransformBlock<Task<TLocalIn>, Task<TLocalOut>>(
                        async input => { TLocalOut result = await stepFunc(await input); return result; });
                    var sourceBlock = nextStep.Item1 as ISourceBlock<Task<TLocalIn>>;
                    sourceBlock.LinkTo(actionStep);
                    m_steps.Add((actionStep, true));
                }
                else
                {
                    var actionStep = new TransformBlock<TLocalIn, Task<TLocalOut>>(
                        async (input) => { TLocalOut result = await stepFunc(input); return result; });
                    var sourceBlock = nextStep.Item1 as ISourceBlock<TLocalIn>;
                    sourceBlock.LinkTo(actionStep);
                    m_steps.Add((actionStep, true));
                }
            }
            return this;
        }


        public TPLPipeline<TIn, TOut> SetResultCallback(Action<TOut> resultCallback)
        {
            // Needs at least one step already added. TOut must match the last step's output, and
            // that output is awaited first when the step was async.
            var lastTask = m_steps.Last();
            if (lastTask.Item2)
            {
                var block = lastTask.Item1 as ISourceBlock<Task<TOut>>;
                var action = new ActionBlock<Task<TOut>>(
                    async t => resultCallback(await t));
                block.LinkTo(action);
            }
            else
            {
                var action = new ActionBlock<TOut>(resultCallback);
                var block = lastTask.Item1 as ISourceBlock<TOut>;
                block.LinkTo(action);
            }
            return this;
        }

        /**
         * Execute only if the road map is built.
         */
        public void Execute(TIn input)
        {
            if (m_steps.Count == 0)
            {
                throw new ArgumentException("No tasks to be executed.", nameof(input));
            }

            // SendAsync is not awaited, so Execute returns once the input is offered and results
            // arrive later through the callback.
            var firstStep = m_steps[0].Item1 as ITargetBlock<TIn>;
            firstStep.SendAsync(input);
        }
    }
}
