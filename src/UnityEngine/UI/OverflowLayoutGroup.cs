using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [AddComponentMenu("Layout/Overflow Layout Group", 152)]
    public class OverflowLayoutGroup : LayoutGroup
    {
        public enum Corner
        {
            UpperLeft = 0,
            UpperRight = 1,
            LowerLeft = 2,
            LowerRight = 3
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2
        }

        [SerializeField]
        protected Axis m_FreeAxis;
        [SerializeField]
        protected float m_FixedDimension = 100f;
        [SerializeField]
        protected Vector2 m_Spacing = Vector2.zero;

        protected OverflowLayoutGroup()
        {
        }

        /// <summary>
        /// The axis along which cells flow before wrapping onto a new row or column.
        /// </summary>
        public Axis freeAxis { get { return m_FreeAxis; } set { SetProperty(ref m_FreeAxis, value); } }
        /// <summary>
        /// The fixed size of each row or column along the other axis.
        /// </summary>
        public float fixedDimension { get { return m_FixedDimension; } set { SetProperty(ref m_FixedDimension, value); } }

        /// <summary>
        /// The spacing to use between layout elements in the grid on both axes.
        /// </summary>
        public Vector2 spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }

        /// <summary>
        /// Usable space inside the padding.
        /// </summary>
        private float internalWidth => rectTransform.rect.width - padding.horizontal;
        private float internalHeight => rectTransform.rect.height - padding.vertical;

        /// <summary>
        /// Called by the layout system to calculate the horizontal layout size.
        /// </summary>
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();

            if (freeAxis == Axis.Horizontal)
            {
                // The free axis asks for exactly its current size, so wrapping happens instead of
                // growth.
                float width = rectTransform.rect.width;
                SetLayoutInputForAxis(width, width, -1, (int)Axis.Horizontal);
            }
            else
            {
                int count = FixedDimensionCount();
                // Worked example: 3 lines of 100 with spacing 10 and no padding give 3 * 110 - 10
                // = 320.
                float width = padding.horizontal + count * (fixedDimension + spacing.x) - spacing.x;
                SetLayoutInputForAxis(width, width, -1, (int)Axis.Horizontal);
            }
        }

        /// <summary>
        /// Called by the layout system to calculate the vertical layout size.
        /// </summary>
        public override void CalculateLayoutInputVertical()
        {
            if (freeAxis == Axis.Vertical)
            {
                float height = rectTransform.rect.size.y;
                SetLayoutInputForAxis(height, height, -1, (int)Axis.Vertical);
            }
            else
            {
                int count = FixedDimensionCount();
                float height = padding.vertical + count * (fixedDimension + spacing.y) - spacing.y;
                SetLayoutInputForAxis(height, height, -1, (int)Axis.Vertical);
            }
        }

        public override void SetLayoutHorizontal()
        {
            SetLayout((int)Axis.Horizontal);
        }

        public override void SetLayoutVertical()
        {
            SetLayout((int)Axis.Vertical);
        }

        private void SetLayout(int axis)
        {
            if (axis == (int)freeAxis)
            {
                SetFreeDimensionLayout(axis);
            }
            else
            {
                SetFixedDimensionLayout(axis);
            }
        }

        private void SetFreeDimensionLayout(int axis)
        {
            // Children are accumulated into a line until the next one no longer fits. The line is
            // then laid out and a new one begins.
            float fullDimension = axis == 0 ? internalWidth : internalHeight;

            float currentDimension = 0;
            List<RectTransform> currentRow = new List<RectTransform>();

            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];
                float preferredWidth = LayoutUtility.GetPreferredSize(child, axis);

                // If this is the first child in the row, start the row with it
                if (currentDimension == 0)
                {
                    currentDimension = preferredWidth;
                    currentRow.Add(child);
                }
                // If we fit, add and continue
                else if (fullDimension - currentDimension >= preferredWidth + spacing[axis])
                {
                    currentDimension += preferredWidth + spacing[axis];
                    currentRow.Add(child);
                }
                // Otherwise, seal the current row and start on a new one
                else
                {
                    SetFreeDimensionLayout(currentRow, axis);
                    currentRow.Clear();

                    currentDimension = preferredWidth;
                    currentRow.Add(child);
                }

            }

            // Once we're done, close off the last row
            SetFreeDimensionLayout(currentRow, axis);
        }

        private void SetFixedDimensionLayout(int fixedAxis)
        {
            // Local int that shadows the freeAxis property.
            int freeAxis = fixedAxis == 0 ? 1 : 0;

            int numRows = FixedDimensionCount();

            // Thickness of the whole block of lines. GetStartOffset aligns it within the rect.
            float fixedDimension = numRows * (this.fixedDimension + spacing[fixedAxis]) - spacing[fixedAxis];
            float fullDimension = freeAxis == 0 ? internalWidth : internalHeight;

            float offsetDimension = GetStartOffset(fixedAxis, fixedDimension);

            float currentFreeDimension = 0;

            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];
                float preferredWidth = LayoutUtility.GetPreferredSize(child, freeAxis);

                // If this is the first child in the row, start the row with it
                if (currentFreeDimension == 0)
                {
                    currentFreeDimension = preferredWidth;
                }
                // If we fit, add and continue
                else if (fullDimension - currentFreeDimension >= preferredWidth + spacing[freeAxis])
                {
                    currentFreeDimension += preferredWidth + spacing[freeAxis];
                }
                // Otherwise, seal the current row and start on a new one
                else
                {
                    // Wrapping moves down one line. Children stay at their line's offset for the
                    // rest of that line.
                    offsetDimension += this.fixedDimension + spacing[fixedAxis];
                    currentFreeDimension = preferredWidth;
                }

                SetChildAlongAxis(child, fixedAxis, offsetDimension, this.fixedDimension);

            }
        }

        private void SetFreeDimensionLayout(List<RectTransform> children, int axis)
        {
            float fullDimension = axis == 0 ? internalWidth : internalHeight;

            // Gaps are counted between children only, so n children have n - 1 of them.
            float maxDimension = spacing[axis] * (children.Count - 1);
            float totalDimension = maxDimension;
            float totalWeight = 0;

            for (int i = 0; i < children.Count; i++)
            {
                totalDimension += LayoutUtility.GetPreferredSize(children[i], axis);
                totalWeight += LayoutUtility.GetFlexibleSize(children[i], axis);
            }

            float offsetDimension = axis == 0 ? padding.left : padding.top;

            // Use the alignment offset if there are no weights and the row is too small
            if (totalWeight == 0 && totalDimension < fullDimension)
            {
                offsetDimension = GetStartOffset(axis, totalDimension);
            }

            float fitScale = 0;

            // Leftover space is shared in proportion to flexible size. Example: preferred 50, 60,
            // 70 with spacing 10 total 200. In 300 with weights 1, 1, 0, fitScale is 50, giving
            // sizes 100, 110 and 70. Overfull lines are never shrunk.
            if (fullDimension > totalDimension && totalWeight > 0)
            {
                fitScale = (fullDimension - totalDimension) / totalWeight;
            }

            for (int i = 0; i < children.Count; i++)
            {
                RectTransform child = children[i];
                float preferredWidth = LayoutUtility.GetPreferredSize(child, axis);
                float weight = LayoutUtility.GetFlexibleSize(child, axis);

                preferredWidth += weight * fitScale;

                SetChildAlongAxis(child, axis, offsetDimension, preferredWidth);
                offsetDimension += preferredWidth + spacing[axis];
            }
        }

        /// <summary>
        /// Counts wrapped lines using the same rule as the layout passes. It returns at least 1,
        /// even with no children.
        /// </summary>
        private int FixedDimensionCount()
        {
            if(freeAxis == Axis.Horizontal)
            {
                float fullDimension = rectTransform.rect.width - padding.horizontal;

                int numColumns = 1;
                float currentFreeDimension = 0;

                for (int i = 0; i < rectChildren.Count; i++)
                {
                    RectTransform child = rectChildren[i];
                    float preferredWidth = LayoutUtility.GetPreferredSize(child, 0);

                    // If this is the first child in the row, start the row with it
                    if (currentFreeDimension == 0)
                    {
                        currentFreeDimension = preferredWidth;
                    }
                    // If we fit, add and continue
                    else if (fullDimension - currentFreeDimension >= preferredWidth + spacing.x)
                    {
                        currentFreeDimension += preferredWidth + spacing.x;
                    }
                    // Otherwise, seal the current row and start on a new one
                    else
                    {
                        numColumns++;
                        currentFreeDimension = preferredWidth;
                    }
                }


                return numColumns;
            }
            else
            {
                float fullDimension = rectTransform.rect.height - padding.vertical;

                int numRows = 1;
                float currentFreeDimension = 0;

                for (int i = 0; i < rectChildren.Count; i++)
                {
                    RectTransform child = rectChildren[i];
                    float preferredWidth = LayoutUtility.GetPreferredSize(child, 1);

                    // If this is the first child in the row, start the row with it
                    if (currentFreeDimension == 0)
                    {
                        currentFreeDimension = preferredWidth;
                    }
                    // If we fit, add and continue
                    else if (fullDimension - currentFreeDimension >= preferredWidth + spacing.y)
                    {
                        currentFreeDimension += preferredWidth + spacing.y;
                    }
                    // Otherwise, seal the current row and start on a new one
                    else
                    {
                        numRows++;
                        currentFreeDimension = preferredWidth;
                    }
                }


                return numRows;
            }
        }
    }
}
