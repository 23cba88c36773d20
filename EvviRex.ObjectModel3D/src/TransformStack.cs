namespace EvviRex.ObjectModel3D
{
    using System.Collections.Generic;
    using EvviRex.Geometry;

    /// <summary>
    /// A stack of transformations
    /// </summary>
    public class TransformStack
    {
        private List<ITransformItem> transformStack = new List<ITransformItem>();

        /// <summary>
        /// Push a transformation on the stack
        /// </summary>
        public void Push(ITransformItem t)
        {
            // The end of the list is the top of the stack; items apply in list order, bottom
            // first.
            this.transformStack.Add(t);
        }

        /// <summary>
        /// Push a transformation at the bottom of the stack
        /// </summary>
        public void PushFront(ITransformItem t)
        {
            this.transformStack.Insert(0, t);
        }

        /// <summary>
        /// Pop the transformation on the top of the stack
        /// </summary>
        public void Pop()
        {
            // Throws ArgumentOutOfRangeException when the stack is empty.
            this.transformStack.RemoveAt(transformStack.Count - 1);
        }

        /// <summary>
        /// Optimize (simplify) the transformation stack
        /// </summary>
        public void Optimize()
        {
            // Walks from the top down so removing index i never shifts an index still to be
            // visited.
            for (int i = this.transformStack.Count - 1; i > 0; i--)
            {
                if (!this.transformStack[i].IsAnimation() && !this.transformStack[i - 1].IsAnimation())
                {
                    // Merges two adjacent static items into one matrix, keeping their order;
                    // animated items are never merged, since their matrix changes with time.
                    this.transformStack[i - 1] = (ITransformItem)this.transformStack[i - 1].GetTransformation().Multiply(this.transformStack[i].GetTransformation());
                    this.transformStack.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Get the total transformation of all the transformations on the stack
        /// </summary>
        public Transformation GetTotalTransformation()
        {
            return GetTotalTransformation(0.0);
        }

        /// <summary>
        /// Get the total transformation of all the transformations on the stack
        /// </summary>
        /// <param name="time">the time at wich the transformation is calculated</param>
        public Transformation GetTotalTransformation(double time)
        {
            // Starts from a new Transformation, so an empty stack yields whatever that default is.
            Transformation result = new Transformation();

            for (int i = 0; i < this.transformStack.Count; i++)
            {
                // Multiplies in stack order, bottom item first, so swapping items changes the
                // result.
                result = result.Multiply(this.transformStack[i].GetTransformation(time));
            }

            return result;
        }

        /// <summary>
        /// Get the length of the longest animation
        /// </summary>
        /// <returns></returns>
        public double GetAnimationLength()
        {
            // Starts at zero, so an empty stack or one with only static items reports a length of
            // 0.
            double length = 0.0;

            foreach(ITransformItem item in this.transformStack)
            {
                if (item.GetLength() > length)
                {
                    length = item.GetLength();
                }
            }

            return length;
        }
    }
}
