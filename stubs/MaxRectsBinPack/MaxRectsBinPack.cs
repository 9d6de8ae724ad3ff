// Stand-in for MaxRectsBinPack (MaxRects rectangle bin packer): places rectangles in a fixed bin, keeping the maximal free rectangles.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MaxRects packing: the free space of the bin is kept as the list of maximal free rectangles
/// (they may overlap). A new rectangle goes into the free rectangle that the heuristic scores best;
/// then every free rectangle it overlaps is split into the up to four maximal parts left around
/// it, and free rectangles contained in another are dropped.
///
/// Padding: each rectangle reserves padding extra pixels to its right and top, cut off at the far
/// edges of the bin, so a rectangle as large as the bin still fits an empty bin.
/// </summary>
public class MaxRectsBinPack
{
    public enum FreeRectChoiceHeuristic
    {
        /// <summary>The free rectangle with the least area left over; ties go to the least short side left over.</summary>
        RectBestAreaFit
    }

    private readonly int _binWidth;
    private readonly int _binHeight;
    private readonly bool _allowRotations;
    private readonly List<RectInt> _freeRectangles = new List<RectInt>();
    private long _usedArea;

    public MaxRectsBinPack(int width, int height, bool rotations)
    {
        _binWidth = width;
        _binHeight = height;
        _allowRotations = rotations;
        _freeRectangles.Add(new RectInt(0, 0, width, height));
    }

    /// <summary>
    /// Places a width x height rectangle and returns where it went (x, y, width, height; width and
    /// height are swapped when it was rotated). When it does not fit, returns a rectangle of zero
    /// size and the bin is unchanged.
    /// </summary>
    public Rect Insert(int width, int height, FreeRectChoiceHeuristic method, int padding)
    {
        if (width <= 0 || height <= 0)
        {
            return new Rect(0, 0, 0, 0);
        }

        RectInt best;
        bool rotated;
        if (!FindPosition(width, height, Mathf.Max(0, padding), out best, out rotated))
        {
            return new Rect(0, 0, 0, 0);
        }

        // best includes the padding; the placed rectangle is what the caller asked for.
        var placedWidth = rotated ? height : width;
        var placedHeight = rotated ? width : height;
        PlaceRect(best);
        _usedArea += (long) width * height;
        return new Rect(best.X, best.Y, placedWidth, placedHeight);
    }

    /// <summary>The fraction of the bin's area covered by placed rectangles (padding excluded).</summary>
    public float Occupancy()
    {
        if (_binWidth <= 0 || _binHeight <= 0)
        {
            return 0f;
        }

        return (float) ((double) _usedArea / ((long) _binWidth * _binHeight));
    }

    private bool FindPosition(int width, int height, int padding, out RectInt best, out bool rotated)
    {
        best = default(RectInt);
        rotated = false;
        var found = false;
        var bestAreaFit = long.MaxValue;
        var bestShortSideFit = int.MaxValue;

        foreach (var free in _freeRectangles)
        {
            TryCandidate(free, width, height, padding, false, ref found, ref best, ref rotated, ref bestAreaFit,
                ref bestShortSideFit);
            if (_allowRotations && width != height)
            {
                TryCandidate(free, height, width, padding, true, ref found, ref best, ref rotated, ref bestAreaFit,
                    ref bestShortSideFit);
            }
        }

        return found;
    }

    private void TryCandidate(RectInt free, int width, int height, int padding, bool isRotated, ref bool found,
        ref RectInt best, ref bool rotated, ref long bestAreaFit, ref int bestShortSideFit)
    {
        if (free.X + width > _binWidth || free.Y + height > _binHeight)
        {
            return;
        }

        // The space taken: the rectangle plus its padding, cut off at the bin's far edges.
        width = Mathf.Min(width + padding, _binWidth - free.X);
        height = Mathf.Min(height + padding, _binHeight - free.Y);
        if (free.Width < width || free.Height < height)
        {
            return;
        }

        var areaFit = (long) free.Width * free.Height - (long) width * height;
        var shortSideFit = Mathf.Min(free.Width - width, free.Height - height);
        if (areaFit < bestAreaFit || (areaFit == bestAreaFit && shortSideFit < bestShortSideFit))
        {
            found = true;
            best = new RectInt(free.X, free.Y, width, height);
            rotated = isRotated;
            bestAreaFit = areaFit;
            bestShortSideFit = shortSideFit;
        }
    }

    private void PlaceRect(RectInt used)
    {
        var pieces = new List<RectInt>();
        for (var i = _freeRectangles.Count - 1; i >= 0; i--)
        {
            var free = _freeRectangles[i];
            if (!free.Overlaps(used))
            {
                continue;
            }

            _freeRectangles.RemoveAt(i);
            // The parts of free left, right, below and above the used rectangle; each spans the
            // whole of free in the other direction, so together they are maximal.
            if (used.X > free.X)
            {
                pieces.Add(new RectInt(free.X, free.Y, used.X - free.X, free.Height));
            }

            if (used.Right < free.Right)
            {
                pieces.Add(new RectInt(used.Right, free.Y, free.Right - used.Right, free.Height));
            }

            if (used.Y > free.Y)
            {
                pieces.Add(new RectInt(free.X, free.Y, free.Width, used.Y - free.Y));
            }

            if (used.Top < free.Top)
            {
                pieces.Add(new RectInt(free.X, used.Top, free.Width, free.Top - used.Top));
            }
        }

        _freeRectangles.AddRange(pieces);
        PruneFreeList();
    }

    /// <summary>Drops every free rectangle that lies inside another one (keeping one of equal pairs).</summary>
    private void PruneFreeList()
    {
        for (var i = 0; i < _freeRectangles.Count; i++)
        {
            for (var j = i + 1; j < _freeRectangles.Count; j++)
            {
                if (_freeRectangles[j].Contains(_freeRectangles[i]))
                {
                    _freeRectangles.RemoveAt(i);
                    i--;
                    break;
                }

                if (_freeRectangles[i].Contains(_freeRectangles[j]))
                {
                    _freeRectangles.RemoveAt(j);
                    j--;
                }
            }
        }
    }

    /// <summary>Integer rectangle with the origin at (X, Y); Right and Top are exclusive.</summary>
    private struct RectInt
    {
        public readonly int X;
        public readonly int Y;
        public readonly int Width;
        public readonly int Height;

        public RectInt(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int Right
        {
            get { return X + Width; }
        }

        public int Top
        {
            get { return Y + Height; }
        }

        public bool Overlaps(RectInt other)
        {
            return X < other.Right && other.X < Right && Y < other.Top && other.Y < Top;
        }

        public bool Contains(RectInt other)
        {
            return other.X >= X && other.Y >= Y && other.Right <= Right && other.Top <= Top;
        }
    }
}
