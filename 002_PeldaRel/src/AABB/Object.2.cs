/*
 * Represents a one-dimensional span as start plus length, with End derived, and tests whether
 * points fall strictly inside it; FixValue flips a negative length so start is the lower bound.
 */
namespace AABB
{
    public class Object
    {
        public float start;
        public float length;

        public Object(float start , float end)
        {
            this.start = start;
            // End is set after start because its setter computes length from start.
            this.End = end;
            this.FixValue();
        }

        public Object(UnityEngine.RectTransform rect)
        {
            this.start = rect.anchoredPosition.x;
            this.length = rect.rect.width;
        }

        public bool ContainsPoints(params float[] p)
        {
            for (int i = 0; i < p.Length; i++)
            {
                // Bounds are exclusive, so a point equal to start or End does not count.
                if (p[i] > this.start && p[i] < this.End) return true;
            }
            return false;
        }
        public bool Containes(Object obj)
        {
            // Only the other span's endpoints are tested, so a span that encloses this one yields
            // false.
            return ContainsPoints(obj.start, obj.End);
        }
        public bool ContainsPoint(float p)
        {
            FixValue();
            return p > start && p < End;
        }
        public float End
        {
            get
            {
               return start + length;
            }
            set
            {
                length = value - start;
            }
        }
        public void FixValue()
        {
            if(this.length < 0)
            {
                this.length = -length;
                // Example: start 5 and end 2 give length -3, which becomes length 3 with start 2.
                this.start -= length;
            }
        }
    }
}
