using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

/// <summary>
/// Класс для вычислений геометрии на плоскости:
/// расстояния между точкой и линией,
/// вычисления точек пересечений двух отрезков.
/// </summary>
public sealed class GeometryUtil
{
  /// <summary>
  /// Shared tolerance for zero-length lines, parallel checks and on-line tests.
  /// </summary>
  private static double epsilon = 0.00001;
  /// <summary>
  /// Возвращает часть отрезка параметров [first, second], лежащую в [0, 1]
  /// </summary>
  /// <param name="first">параметр 1</param>
  /// <param name="second">параметр 2</param>
  /// <returns>границы общей части</returns>
  private static float[] ClampRange(float first, float second)
  {
    float min = Math.Min(first, second);
    float max = Math.Max(first, second);
    float low = Math.Max(0f, min);
    float high = Math.Min(1f, max);
    // Empty result means the two parameters lie wholly outside [0, 1]; one value means the ranges
    // touch at a single point.
    if (low > high)
    {
      return new float[0];
    }
    if (low == high)
    {
      return new float[] { low };
    }
    return new float[] { low, high };
  }

  /// <summary>
  /// Метод возвращает все точки пересечения лежащих на одной прямой отрезков PQ и AB.
  /// Варианты:
  /// 1) Нет точек пересечения
  /// 2) 1 точка пересечения
  /// 3) 2 точки пересечения, задающие общий отрезок
  /// </summary>
  /// <param name="p">начало отрезка</param>
  /// <param name="q">конец отрезка</param>
  /// <param name="a">начало 2 отрезка</param>
  /// <param name="b">конец 2 отрезка</param>
  /// <returns>точки пересечений отрезков</returns>
  private static Point[] CollinearOverlap(Point p, Point q, Point a, Point b)
  {
    float startParam;
    float endParam;
    float dx = q.X - p.X;
    float dy = q.Y - p.Y;
    // Parameters are taken along the larger axis of PQ to avoid dividing by a near-zero delta; PQ
    // must not be a single point.
    if (Math.Abs(dx) > Math.Abs(dy))
    {
      startParam = (float)(a.X - p.X) / dx;
      endParam = (float)(b.X - p.X) / dx;
    }
    else
    {
      startParam = (float)(a.Y - p.Y) / dy;
      endParam = (float)(b.Y - p.Y) / dy;
    }
    List<Point> list = new List<Point>();
    Point item;
    float[] parameters = GeometryUtil.ClampRange(startParam, endParam);
    int i = 0;
    while (i < parameters.Length)
    {
      float t = parameters[i];
      float x = q.X * t + p.X * (1f - t);
      float y = q.Y * t + p.Y * (1f - t);
      // Coordinates are truncated toward zero, not rounded.
      item = new Point((int)x, (int)y);
      list.Add(item);
      i++;
    }
    return list.ToArray();
  }

  /// <summary>
  /// Находится ли точка на линии: метод возвращает true, если точка point лежит на линии через lineStart и lineEnd.
  /// </summary>
  /// <param name="point">Проверяемая точка</param>
  /// <param name="lineStart">Первая точка линии</param>
  /// <param name="lineEnd">Вторая точка линии</param>
  /// <returns>true, если точка лежит на линии</returns>
  private static bool IsOnLine(Point point, Point lineStart, Point lineEnd)
  {
    float unused = 0f;
    double distance = GeometryUtil.DistanceToLine(point, lineStart, lineEnd, GeometryUtil.epsilon, ref unused);
    // Distance is measured to the infinite line, not the segment, so a point beyond either end
    // still counts.
    return distance < GeometryUtil.epsilon;
  }
  private static double DistanceToLine(Point point, Point lineStart, Point lineEnd, double tolerance, ref float parameter)
  {
    double lineX = lineEnd.X - lineStart.X;
    double lineY = lineEnd.Y - lineStart.Y;
    double offsetX = lineStart.X - point.X;
    double offsetY = lineStart.Y - point.Y;
    double length = Math.Sqrt(lineX * lineX + lineY * lineY);
    // A line through two equal points has no direction, so a message string is thrown instead of
    // dividing by zero.
    if (length < epsilon)
    {
      throw new Exception(StringTable.Get(746942493));
    }
    // Cross product of the line direction and the offset is twice the triangle area; dividing by
    // length gives perpendicular distance, e.g. point (0,1) to line (0,0)-(2,0) gives 2 / 2 = 1.
    double cross = Math.Abs(lineX * offsetY - offsetX * lineY);
    return cross / length;
  }

  /// <summary>
  /// Метод определения точек пересечения двух отрезков
  /// </summary>
  /// <param name="start1">начальная точка 1 отрезка</param>
  /// <param name="end1">конечная точка 1 отрезка</param>
  /// <param name="start2">начальная точка 2 отрезка</param>
  /// <param name="end2">конечная точка 2 отрезка</param>
  /// <returns>Точки пересечения: 0, 1 или 2 (при наложении отрезков)</returns>
  public static Point[] SegmentIntersection(Point start1, Point end1, Point start2, Point end2)
  {
    // Degenerate segments are handled first because the general formula and DistanceToLine both
    // need a non-zero direction.
    if (start1.Equals(end1) && start2.Equals(end2))
    {
      if (start1.Equals(start2))
      {
        return new Point[]
    {
        start1
    };
      }
      return new Point[0];
    }
    else
    {
      if (start2.Equals(end2))
      {
        if (GeometryUtil.IsOnLine(start2, start1, end1))
        {
          return new Point[]
      {
          start2
      };
        }
        return new Point[0];
      }
      else
      {
        if (start1.Equals(end1))
        {
          if (GeometryUtil.IsOnLine(start1, start2, end2))
          {
            return new Point[]
        {
            start1
        };
          }
          return new Point[0];
        }
      }
    }
    float numerator1 = (end2.X - start2.X) * (start1.Y - start2.Y) - (end2.Y - start2.Y) * (start1.X - start2.X);
    float numerator2 = (end1.X - start1.X) * (start1.Y - start2.Y) - (end1.Y - start1.Y) * (start1.X - start2.X);
    float denominator = (end2.Y - start2.Y) * (end1.X - start1.X) - (end2.X - start2.X) * (end1.Y - start1.Y);
    // A near-zero denominator means the segments are parallel; numerators near zero too mean they
    // are collinear.
    if (-GeometryUtil.epsilon < denominator && denominator < GeometryUtil.epsilon)
    {
      if (-GeometryUtil.epsilon < numerator1 && numerator1 < GeometryUtil.epsilon || -GeometryUtil.epsilon < numerator2 && numerator2 < GeometryUtil.epsilon)
      {
        if (start1.Equals(end1))
        {
          return GeometryUtil.CollinearOverlap(start2, end2, start1, end1);
        }
        return GeometryUtil.CollinearOverlap(start1, end1, start2, end2);
      }
      return new Point[0];
    }
    else
    {
      float t1 = numerator1 / denominator;
      float t2 = numerator2 / denominator;
      // Both parameters must lie in [0, 1] for the crossing to be on both segments, endpoints
      // included.
      if (0f <= t1 && t1 <= 1f && 0f <= t2 && t2 <= 1f)
      {
        return new Point[]
      {
      new Point((int)(start1.X + t1 * (end1.X - start1.X)), (int)(start1.Y + t1 * (end1.Y - start1.Y)))
      };
      }
      return new Point[0];
    }
  }
}
