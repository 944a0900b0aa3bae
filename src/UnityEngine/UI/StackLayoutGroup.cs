/*
 * Lays out its children as a stack whose sizes change linearly from the first child to the last,
 * on each axis independently. The group's own minimum and preferred size come only from the
 * serialized width and height plus padding, never from its children. In the layout pass each axis
 * takes the padded container length, gives the first child bottomScale and the last child topScale
 * of it, and interpolates the positions and sizes of the children between them. childAlignment
 * picks which end of the axis the last child sits against.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    /// <summary>
    /// Possibility to change the size of child elements independently. Can be used to create intuitive vertical lists.
    /// </summary>
    public class StackLayoutGroup : LayoutGroup
    {
        [SerializeField]
        float width = 300f;
        [SerializeField]
        float height = 200f;
        [SerializeField]
        float topScale = .6f;
        [SerializeField]
        float bottomScale = .4f;

        protected StackLayoutGroup()
        { }

        /// <summary>
        /// The base call fills rectChildren, which SetLayoutAlongAxis later reads for both axes.
        /// </summary>
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalculateLayoutInputForAxis(0);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalculateLayoutInputForAxis(1);
        }

        /// <summary>
        /// Min and preferred are padding plus width (axis 0) or height (axis 1), with zero flex,
        /// e.g. 20 horizontal padding and width 300 give 320 for both.
        /// </summary>
        void CalculateLayoutInputForAxis(int axis)
        {
            float padding = axis == 0 ? this.padding.horizontal : this.padding.vertical;
            float min = padding;
            float preferred = padding;
            float flex = 0;

            float size = axis == 0 ? width : height;
            float preferredSize = size;
            min += size;
            preferred += preferredSize;

            SetLayoutInputForAxis(min, preferred, flex, axis);
        }

        public override void SetLayoutHorizontal()
        {
            SetLayoutAlongAxis(0);
        }

        public override void SetLayoutVertical()
        {
            SetLayoutAlongAxis(1);
        }

        /// <summary>
        /// Axis 0 positions are measured from the left edge and axis 1 positions from the top edge,
        /// so the two branches differ only in which padding side and alignment groups they read.
        /// </summary>
        void SetLayoutAlongAxis(int axis)
        {
            if (axis == 0)
            {
                float padding = this.padding.horizontal;
                float containerSize = rectTransform.rect.size[axis] - padding;

                float paddingStart = this.padding.left;
                // The first child gets bottomSize and the last gets topSize; a 300 container with
                // the default scales gives 120 and 180.
                float bottomSize = containerSize * bottomScale;
                float topSize = containerSize * topScale;
                float startPos = 0;
                float endPos = 1;
                switch (childAlignment)
                {
                    case TextAnchor.UpperLeft:
                    case TextAnchor.MiddleLeft:
                    case TextAnchor.LowerLeft:
                        // Left alignment puts the first child flush with the right edge and the
                        // last flush with the left: with 300, 120 and 180 it starts at 180 and
                        // ends at 0, past the padding.
                        startPos = paddingStart + (containerSize - bottomSize);
                        endPos = paddingStart;
                        break;
                    case TextAnchor.UpperCenter:
                    case TextAnchor.MiddleCenter:
                    case TextAnchor.LowerCenter:
                        // Centers every child by offsetting half its own size from the container
                        // midpoint.
                        startPos = paddingStart + containerSize / 2 - bottomSize / 2;
                        endPos = paddingStart + containerSize / 2 - topSize / 2;
                        break;
                    case TextAnchor.UpperRight:
                    case TextAnchor.MiddleRight:
                    case TextAnchor.LowerRight:
                        // Right alignment mirrors left: the first child sits flush left and the
                        // last flush right.
                        startPos = paddingStart;
                        endPos = paddingStart + (containerSize - topSize);
                        break;
                }

                if (rectChildren.Count == 0)
                {
                    return;
                }

                // A lone child fills the whole padded length and ignores both scales.
                if (rectChildren.Count == 1)
                {
                    SetChildAlongAxis(rectChildren[0], axis, paddingStart, containerSize);
                }
                else
                {
                    for (int i = 0; i < rectChildren.Count; i++)
                    {
                        // The fraction runs from 0 to 1 over the children, e.g. three children
                        // give 0, 0.5 and 1, which means sizes 120, 150 and 180 at positions 180,
                        // 90 and 0 for left alignment.
                        float lerp = (float)i / (rectChildren.Count - 1);
                        RectTransform child = rectChildren[i];

                        SetChildAlongAxis(child, axis, Mathf.Lerp(startPos, endPos, lerp), Mathf.Lerp(bottomSize, topSize, lerp));
                    }
                }
            }
            else
            {
                float padding = this.padding.vertical;
                float containerSize = rectTransform.rect.size[axis] - padding;

                float paddingStart = this.padding.top;
                float bottomSize = containerSize * bottomScale;
                float topSize = containerSize * topScale;
                float startPos = 0;
                float endPos = 1;
                switch (childAlignment)
                {
                    case TextAnchor.UpperLeft:
                    case TextAnchor.UpperCenter:
                    case TextAnchor.UpperRight:
                        // Upper alignment puts the first child flush with the bottom edge and the
                        // last against the top, as left alignment does horizontally.
                        startPos = paddingStart + (containerSize - bottomSize);
                        endPos = paddingStart;
                        break;
                    case TextAnchor.MiddleLeft:
                    case TextAnchor.MiddleCenter:
                    case TextAnchor.MiddleRight:
                        startPos = paddingStart + containerSize / 2 - bottomSize / 2;
                        endPos = paddingStart + containerSize / 2 - topSize / 2;
                        break;
                    case TextAnchor.LowerLeft:
                    case TextAnchor.LowerCenter:
                    case TextAnchor.LowerRight:
                        startPos = paddingStart;
                        endPos = paddingStart + (containerSize - topSize);
                        break;
                }

                if (rectChildren.Count == 0)
                {
                    return;
                }

                if (rectChildren.Count == 1)
                {
                    SetChildAlongAxis(rectChildren[0], axis, paddingStart, containerSize);
                }
                else
                {
                    for (int i = 0; i < rectChildren.Count; i++)
                    {
                        float lerp = (float)i / (rectChildren.Count - 1);
                        RectTransform child = rectChildren[i];

                        SetChildAlongAxis(child, axis, Mathf.Lerp(startPos, endPos, lerp), Mathf.Lerp(bottomSize, topSize, lerp));
                    }
                }
            }
        }
    }
}
