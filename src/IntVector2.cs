using System;
using UnityEngine;

/// <summary>
/// A 2 dimentional vector of ints
/// </summary>
[Serializable]
public struct IntVector2
{
    /// <summary>
    /// The longitude value of this vector
    /// </summary>
    public int x;

    /// <summary>
    /// The latitude value of this vector
    /// </summary>
    public int y;

    /// <summary>
    /// Creates a vector from two ints
    /// </summary>
    public IntVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Creates a vector from a Vector2, flooring each value
    /// </summary>
    public IntVector2(Vector2 vec)
    {
        // This floors rather than truncates, so (-0.5, 1.9) becomes (-1, 1).
        x = Mathf.FloorToInt(vec.x);
        y = Mathf.FloorToInt(vec.y);
    }

    /// <summary>
    /// The horizontal value of this vector
    /// </summary>
    public int width
    {
        get
        {
            return x;
        }
    }

    /// <summary>
    /// The vertical value of this vector
    /// </summary>
    public int height
    {
        get
        {
            return y;
        }
    }

    /// <summary>
    /// A vector with this vector's x value for both x and y
    /// </summary>
    public IntVector2 xx
    {
        get
        {
            return new IntVector2(x, x);
        }
    }

    /// <summary>
    /// A vector with this vector's x and y values swapped
    /// </summary>
    public IntVector2 yx
    {
        get
        {
            return new IntVector2(y, x);
        }
    }

    /// <summary>
    /// A vector with this vector's y value for both x and y
    /// </summary>
    public IntVector2 yy
    {
        get
        {
            return new IntVector2(y, y);
        }
    }

    // Clockwise directions
    public static IntVector2[] cardinalDirections = new IntVector2[] { -up, right, up, -right };

    /// <summary>
    /// Returns this IntVector2 object converted to a Vector2 object
    /// </summary>
    public Vector2 vec2
    {
        get
        {
            return new Vector2(x, y);
        }
    }

    /// <summary>
    /// Returns this IntVector2 object converted to a Rect object
    /// </summary>
    public Rect ToRect()
    {
        // The origin is always (0, 0) and the vector gives the size.
        return new Rect(0,0,x,y);
    }

    /// <summary>
    /// Returns a normalized version of this IntVector2
    /// </summary>
    public IntVector2 normalized
    {
        get
        {
            if(x == 0 && y == 0)
            {
                return new IntVector2(0, 0);
            }
            else
            {
                // Snaps to a single step along the strictly larger axis, so (3, -5) becomes (0,
                // -1). When the axes tie, as in (2, 2), neither is larger and the result is (0,
                // 0).
                int absX = Mathf.Abs(x);
                int absY = Mathf.Abs(y);

                int i = ((absX > absY) ? 1 : 0) * (int) Mathf.Sign(x);
                int j = ((absX < absY) ? 1 : 0) * (int) Mathf.Sign(y);
                return new IntVector2(i, j);
            }
        }
    }

    /// <summary>
    /// An IntVector2 representing the zero vector (0,0)
    /// </summary>
    public static IntVector2 zero
    {
        get
        {
            return new IntVector2(0, 0);
        }
    }

    /// <summary>
    /// An IntVector2 representing the one vector (1,1)
    /// </summary>
    public static IntVector2 one
    {
        get
        {
            return new IntVector2(1, 1);
        }
    }

    /// <summary>
    /// An IntVector2 representing the up vector (0,1)
    /// </summary>
    public static IntVector2 up
    {
        get
        {
            return new IntVector2(0, 1);
        }
    }

    /// <summary>
    /// An IntVector2 representing the right vector (1,0)
    /// </summary>
    public static IntVector2 right
    {
        get
        {
            return new IntVector2(1, 0);
        }
    }

    /// <summary>
    /// An IntVector2 representing the left vector (-1,0)
    /// </summary>
    public static IntVector2 left
    {
        get
        {
            return new IntVector2(-1, 0);
        }
    }

    /// <summary>
    /// An IntVector2 representing the down vector (0,-1)
    /// </summary>
    public static IntVector2 down
    {
        get
        {
            return new IntVector2(0, -1);
        }
    }

    // Creates a hash code for this vector
    public override int GetHashCode()
    {
        unchecked
        {
            // Equal x and y give equal hashes, which keeps this in line with Equals and ==. For
            // (1, 2): (17*23+1)*23+2 = 9018. Unchecked lets large values wrap instead of throwing.
            int hash = 17;
            hash = hash * 23 + x.GetHashCode();
            hash = hash * 23 + y.GetHashCode();
            return hash;
        }
    }

    // Checks to see if another object is the same as this IntVector2
    public override bool Equals(object obj)
    {
        if(obj is IntVector2)
        {
            return x == ((IntVector2) obj).x && y == ((IntVector2) obj).y;
        }
        else
        {
            return base.Equals(obj);
        }
    }

    // Generates a string based upon this IntVector2's values
    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }

    // Scales one vector by another vector
    public static IntVector2 Scale(IntVector2 vec1, IntVector2 vec2)
    {
        // Multiplies component by component, so (2, 3) scaled by (4, -1) gives (8, -3).
        return new IntVector2(vec1.x * vec2.x, vec1.y * vec2.y);
    }

    /// <summary>
    /// Returns the distance between two IntVector2s using Pythagorean's Theorem
    /// </summary>
    /// <param name="a">Vector 1</param>
    /// <param name="b">Vector 2</param>
    /// <returns>Absolute value distance between a and b</returns>
    public static float VectorDistance(IntVector2 a, IntVector2 b)
    {
        // Straight-line distance, so (0, 0) to (3, 4) gives 5.
        int aToB_x = a.x - b.x;
        int aToB_y = a.y - b.y;

        return Mathf.Sqrt((aToB_x * aToB_x) + (aToB_y * aToB_y));
    }

    /// <summary>
    /// Returns the distance between two IntVector2s using a grid system
    /// </summary>
    /// <param name="a">Vector 1</param>
    /// <param name="b">Vector 2</param>
    /// <returns>distance between two grid positions</returns>
    public static int GridDistance(IntVector2 a, IntVector2 b)
    {
        // Counts orthogonal steps only, so (1, 1) to (4, -3) gives 3 + 4 = 7.
        int width = Mathf.Abs(a.x - b.x);
        int height = Mathf.Abs(a.y - b.y);

        return width + height;
    }

    // Converts an IntVector2 to a Vector2
    public static implicit operator Vector2(IntVector2 vec)
    {
        return new Vector2(vec.x, vec.y);
    }

    // Subtracts one IntVector2 from another
    public static IntVector2 operator -(IntVector2 vec1, IntVector2 vec2)
    {
        return new IntVector2(vec1.x - vec2.x, vec1.y - vec2.y);
    }

    // Flips the values of an IntVector2
    public static IntVector2 operator -(IntVector2 vec1)
    {
        return new IntVector2(-vec1.x, -vec1.y);
    }

    // Adds one IntVector2 to another
    public static IntVector2 operator +(IntVector2 vec1, IntVector2 vec2)
    {
        return new IntVector2(vec1.x + vec2.x, vec1.y + vec2.y);
    }

    // Multiplies an IntVector2 by a int
    public static IntVector2 operator *(IntVector2 vec1, int other)
    {
        return new IntVector2(vec1.x * other, vec1.y * other);
    }

    // Checks to see is two IntVector2 have the same values
    public static bool operator ==(IntVector2 vec1, IntVector2 vec2)
    {
        return vec1.x == vec2.x && vec1.y == vec2.y;
    }

    // Checks to see is two IntVector2 have different values
    public static bool operator !=(IntVector2 vec1, IntVector2 vec2)
    {
        return vec1.x !=  vec2.x || vec1.y != vec2.y;
    }
}
