/*
 * Keeps a stack of 4x4 transforms whose top is the current matrix, starting from identity; Push
 * saves a copy of the top, transform calls change only the top, and Pop restores the saved one.
 */
using System;
using System.Collections.Generic;
using OpenTK;

namespace EvviRex.Object.Renderer
{
    public class MatrixStack
    {
        private readonly Stack<Matrix4> _stack = [];

        public MatrixStack()
        {
            _stack.Push(Matrix4.Identity);
        }

        public Matrix4 Top => _stack.Peek();

        public void Push()
        {
            _stack.Push(_stack.Peek());
        }

        public void Pop()
        {
            // The bottom entry is never popped, so Top always has a value and extra Pops stop
            // there.
            if (_stack.Count > 1)
            {
                _stack.Pop();
            }
        }

        public void Multiply(Matrix4 matrix)
        {
            // The new matrix is placed on the left of the current top.
            _stack.Push(matrix * _stack.Pop());
        }

        public void Load(Matrix4 matrix)
        {
            // Replaces only the top entry; the entries below it are kept.
            _stack.Pop();
            _stack.Push(matrix);
        }

        public void Translate(Vector3 translation)
        {
            Multiply(Matrix4.CreateTranslation(translation));
        }

        public void Rotate(float angle, Vector3 axis)
        {
            // The angle is given in degrees, so 90 becomes π/2 radians.
            Multiply(Matrix4.CreateFromAxisAngle(axis, angle * MathF.PI / 180f));
        }

        public void Scale(Vector3 scale)
        {
            Multiply(Matrix4.CreateScale(scale));
        }
    }
}
