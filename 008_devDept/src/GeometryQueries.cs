using System;
using RawGeometry;

/// <summary>
/// Distance, closest-point, intersection and containment tests for rays, planes, axis-aligned
/// boxes, spheres and triangles.
/// </summary>
internal static class GeometryQueries
{
    /// <summary>
    /// Tests the Voronoi regions in a fixed order: vertex 1, vertex 2, edge 1-2, vertex 3, edge
    /// 1-3, edge 2-3, then the interior. Each test relies on the earlier ones having failed, so the
    /// order must not change.
    /// </summary>
    public static void ClosestPointOnTriangle(ref Vector3 point, ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3, out Vector3 result)
    {
        Vector3 edge1 = vertex2 - vertex1;
        Vector3 edge2 = vertex3 - vertex1;
        Vector3 toPoint1 = point - vertex1;
        float d1 = Vector3.Dot(edge1, toPoint1);
        float d2 = Vector3.Dot(edge2, toPoint1);
        if (d1 <= 0f && d2 <= 0f)
        {
            result = vertex1;
            return;
        }
        Vector3 toPoint2 = point - vertex2;
        float d3 = Vector3.Dot(edge1, toPoint2);
        float d4 = Vector3.Dot(edge2, toPoint2);
        if (d3 >= 0f && d4 <= d3)
        {
            result = vertex2;
            return;
        }
        float vc = d1 * d4 - d3 * d2;
        if (vc <= 0f && d1 >= 0f && d3 <= 0f)
        {
            // The parameter along edge 1-2 lies in [0,1] because d1 >= 0 and d3 <= 0.
            float edgeWeight1 = d1 / (d1 - d3);
            result = vertex1 + edgeWeight1 * edge1;
            return;
        }
        Vector3 toPoint3 = point - vertex3;
        float d5 = Vector3.Dot(edge1, toPoint3);
        float d6 = Vector3.Dot(edge2, toPoint3);
        if (d6 >= 0f && d5 <= d6)
        {
            result = vertex3;
            return;
        }
        float vb = d5 * d2 - d1 * d6;
        if (vb <= 0f && d2 >= 0f && d6 <= 0f)
        {
            float edgeWeight2 = d2 / (d2 - d6);
            result = vertex1 + edgeWeight2 * edge2;
            return;
        }
        float va = d3 * d6 - d5 * d4;
        if (va <= 0f && d4 - d3 >= 0f && d5 - d6 >= 0f)
        {
            float edgeWeight3 = (d4 - d3) / (d4 - d3 + (d5 - d6));
            result = vertex2 + edgeWeight3 * (vertex3 - vertex2);
            return;
        }
        // Interior case: va, vb and vc are proportional to the barycentric weights, and the sum
        // normalises them.
        float scale = 1f / (va + vb + vc);
        float v = vb * scale;
        float w = vc * scale;
        result = vertex1 + edge1 * v + edge2 * w;
    }

    /// <summary>
    /// Moves the point along the normal by its signed offset; the result lands on the plane only
    /// when the normal has unit length.
    /// </summary>
    public static void ProjectPointOntoPlane(ref Plane plane, ref Vector3 point, out Vector3 result)
    {
        float dot;
        Vector3.Dot(ref plane.normal, ref point, out dot);
        float offset = dot + plane.distance;
        result = point - offset * plane.normal;
    }

    public static void ClosestPointOnBox(ref AxisBox box, ref Vector3 point, out Vector3 result)
    {
        Vector3 temp;
        // Clamps each axis independently, so a point inside the box is returned unchanged.
        Vector3.Max(ref point, ref box.Minimum, out temp);
        Vector3.Min(ref temp, ref box.Maximum, out result);
    }

    public static void ClosestPointOnSphere(ref BoundingSphere sphere, ref Vector3 point, out Vector3 result)
    {
        Vector3.Subtract(ref point, ref sphere.Center, out result);
        // Gives the surface point toward the query point, even when the query point lies inside
        // the sphere.
        result.Normalize();
        result = result * sphere.Radius;
        result = result + sphere.Center;
    }

    public static void SphereContactPoint(ref BoundingSphere sphere1, ref BoundingSphere sphere2, out Vector3 result)
    {
        // The result lies on sphere1's surface, in the direction of sphere2's centre; sphere2's
        // radius is not used.
        Vector3.Subtract(ref sphere2.Center, ref sphere1.Center, out result);
        result.Normalize();
        result = result * sphere1.Radius;
        result = result + sphere1.Center;
    }

    public static float DistanceToPlane(ref Plane plane, ref Vector3 point)
    {
        float dot;
        Vector3.Dot(ref plane.normal, ref point, out dot);
        return dot + plane.distance;
    }

    /// <summary>
    /// Sums the squared gap on each axis, so a point inside the box returns 0. For box [0,1]^3 and
    /// point (2,3,0.5): 1 + 4 = 5, and sqrt(5) ≈ 2.236.
    /// </summary>
    public static float DistanceToBox(ref AxisBox box, ref Vector3 point)
    {
        float distance = 0f;
        if (point.X < box.Minimum.X)
        {
            distance += (box.Minimum.X - point.X) * (box.Minimum.X - point.X);
        }
        if (point.X > box.Maximum.X)
        {
            distance += (point.X - box.Maximum.X) * (point.X - box.Maximum.X);
        }
        if (point.Y < box.Minimum.Y)
        {
            distance += (box.Minimum.Y - point.Y) * (box.Minimum.Y - point.Y);
        }
        if (point.Y > box.Maximum.Y)
        {
            distance += (point.Y - box.Maximum.Y) * (point.Y - box.Maximum.Y);
        }
        if (point.Z < box.Minimum.Z)
        {
            distance += (box.Minimum.Z - point.Z) * (box.Minimum.Z - point.Z);
        }
        if (point.Z > box.Maximum.Z)
        {
            distance += (point.Z - box.Maximum.Z) * (point.Z - box.Maximum.Z);
        }
        return (float)Math.Sqrt(distance);
    }

    /// <summary>
    /// Only axes where the boxes are separated add to the sum, so overlapping or touching boxes
    /// return 0. The deltas are negative, but squaring removes the sign.
    /// </summary>
    public static float BoxDistance(ref AxisBox box1, ref AxisBox box2)
    {
        float distance = 0f;
        if (box1.Minimum.X > box2.Maximum.X)
        {
            float delta = box2.Maximum.X - box1.Minimum.X;
            distance += delta * delta;
        }
        else if (box2.Minimum.X > box1.Maximum.X)
        {
            float delta = box1.Maximum.X - box2.Minimum.X;
            distance += delta * delta;
        }
        if (box1.Minimum.Y > box2.Maximum.Y)
        {
            float delta = box2.Maximum.Y - box1.Minimum.Y;
            distance += delta * delta;
        }
        else if (box2.Minimum.Y > box1.Maximum.Y)
        {
            float delta = box1.Maximum.Y - box2.Minimum.Y;
            distance += delta * delta;
        }
        if (box1.Minimum.Z > box2.Maximum.Z)
        {
            float delta = box2.Maximum.Z - box1.Minimum.Z;
            distance += delta * delta;
        }
        else if (box2.Minimum.Z > box1.Maximum.Z)
        {
            float delta = box1.Maximum.Z - box2.Minimum.Z;
            distance += delta * delta;
        }
        return (float)Math.Sqrt(distance);
    }

    public static float DistanceToSphere(ref BoundingSphere sphere, ref Vector3 point)
    {
        float distance;
        Vector3.Distance(ref sphere.Center, ref point, out distance);
        distance -= sphere.Radius;
        // A point inside the sphere returns 0, not a negative depth.
        return Math.Max(distance, 0f);
    }

    public static float SphereDistance(ref BoundingSphere sphere1, ref BoundingSphere sphere2)
    {
        float distance;
        Vector3.Distance(ref sphere1.Center, ref sphere2.Center, out distance);
        distance -= sphere1.Radius + sphere2.Radius;
        // Overlapping spheres return 0.
        return Math.Max(distance, 0f);
    }

    public static bool RayPassesPoint(ref Ray ray, ref Vector3 point)
    {
        Vector3 offset;
        Vector3.Subtract(ref ray.Origin, ref point, out offset);
        float projection = Vector3.Dot(offset, ray.Direction);
        // Treats the point as a tiny sphere of squared radius 1e-6 and runs the same early-out and
        // discriminant test as IntersectRaySphere.
        float squaredLength = Vector3.Dot(offset, offset) - 1e-06f;
        if (squaredLength > 0f && projection > 0f)
        {
            return false;
        }
        float discriminant = projection * projection - squaredLength;
        if (discriminant < 0f)
        {
            return false;
        }
        return true;
    }

    public static bool IntersectRays(ref Ray ray1, ref Ray ray2, out Vector3 point)
    {
        Vector3 cross;
        Vector3.Cross(ref ray1.Direction, ref ray2.Direction, out cross);
        // A near-zero cross product means the rays are parallel; only coincident origins are
        // accepted in that case.
        float denominator = cross.Length();
        if (FloatMath.IsNearZero(denominator) && FloatMath.NearlyEquals(ray2.Origin.X, ray1.Origin.X) && FloatMath.NearlyEquals(ray2.Origin.Y, ray1.Origin.Y) && FloatMath.NearlyEquals(ray2.Origin.Z, ray1.Origin.Z))
        {
            point = Vector3.Zero;
            return true;
        }
        denominator *= denominator;
        float dx = ray2.Origin.X - ray1.Origin.X;
        float dy = ray2.Origin.Y - ray1.Origin.Y;
        float dz = ray2.Origin.Z - ray1.Origin.Z;
        float ax = ray2.Direction.X;
        float ay = ray2.Direction.Y;
        float az = ray2.Direction.Z;
        float cx = cross.X;
        float cy = cross.Y;
        float cz = cross.Z;
        // The determinant of (origin delta, ray2 direction, cross) divided by |cross|^2 gives
        // ray1's parameter s; the second determinant, using ray1's direction, gives t.
        float determinant1 = dx * ay * cz + dy * az * cx + dz * ax * cy - dx * az * cy - dy * ax * cz - dz * ay * cx;
        ax = ray1.Direction.X;
        ay = ray1.Direction.Y;
        az = ray1.Direction.Z;
        float determinant2 = dx * ay * cz + dy * az * cx + dz * ax * cy - dx * az * cy - dy * ax * cz - dz * ay * cx;
        float s = determinant1 / denominator;
        float t = determinant2 / denominator;
        Vector3 point1 = ray1.Origin + s * ray1.Direction;
        Vector3 point2 = ray2.Origin + t * ray2.Direction;
        // Skew lines still yield s and t, but their closest points differ, so the rays do not
        // meet.
        if (!FloatMath.NearlyEquals(point2.X, point1.X) || !FloatMath.NearlyEquals(point2.Y, point1.Y) || !FloatMath.NearlyEquals(point2.Z, point1.Z))
        {
            point = Vector3.Zero;
            return false;
        }
        point = point1;
        return true;
    }

    public static bool IntersectRayPlane(ref Ray ray, ref Plane plane, out float distance)
    {
        float direction;
        Vector3.Dot(ref plane.normal, ref ray.Direction, out direction);
        // A ray parallel to the plane never hits it, including one that lies in the plane.
        if (FloatMath.IsNearZero(direction))
        {
            distance = 0f;
            return false;
        }
        float position;
        Vector3.Dot(ref plane.normal, ref ray.Origin, out position);
        distance = (-plane.distance - position) / direction;
        // A hit behind the origin is reported as a miss.
        if (distance < 0f)
        {
            distance = 0f;
            return false;
        }
        return true;
    }

    public static bool IntersectRayPlane(ref Ray ray, ref Plane plane, out Vector3 point)
    {
        float distance;
        if (!IntersectRayPlane(ref ray, ref plane, out distance))
        {
            point = Vector3.Zero;
            return false;
        }
        point = ray.Origin + ray.Direction * distance;
        return true;
    }

    /// <summary>
    /// Uses edge cross products to get the barycentric u and v and the distance along the ray. A
    /// near-zero determinant means the ray is parallel to the triangle's plane.
    /// </summary>
    public static bool IntersectRayTriangle(ref Ray ray, ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3, out float distance)
    {
        Vector3 edge1;
        edge1.X = vertex2.X - vertex1.X;
        edge1.Y = vertex2.Y - vertex1.Y;
        edge1.Z = vertex2.Z - vertex1.Z;
        Vector3 edge2;
        edge2.X = vertex3.X - vertex1.X;
        edge2.Y = vertex3.Y - vertex1.Y;
        edge2.Z = vertex3.Z - vertex1.Z;
        Vector3 offset, directionCrossEdge2;
        directionCrossEdge2.X = ray.Direction.Y * edge2.Z - ray.Direction.Z * edge2.Y;
        directionCrossEdge2.Y = ray.Direction.Z * edge2.X - ray.Direction.X * edge2.Z;
        directionCrossEdge2.Z = ray.Direction.X * edge2.Y - ray.Direction.Y * edge2.X;
        float u;
        Vector3 offsetCrossEdge1;
        float v, rayDistance, inverseDeterminant;
        float determinant = edge1.X * directionCrossEdge2.X + edge1.Y * directionCrossEdge2.Y + edge1.Z * directionCrossEdge2.Z;
        if (FloatMath.IsNearZero(determinant))
        {
            distance = 0f;
            return false;
        }
        inverseDeterminant = 1f / determinant;
        offset.X = ray.Origin.X - vertex1.X;
        offset.Y = ray.Origin.Y - vertex1.Y;
        offset.Z = ray.Origin.Z - vertex1.Z;
        u = offset.X * directionCrossEdge2.X + offset.Y * directionCrossEdge2.Y + offset.Z * directionCrossEdge2.Z;
        u *= inverseDeterminant;
        // u outside [0,1] is off the triangle, so the second cross product is not needed.
        if (u < 0f || u > 1f)
        {
            distance = 0f;
            return false;
        }
        offsetCrossEdge1.X = offset.Y * edge1.Z - offset.Z * edge1.Y;
        offsetCrossEdge1.Y = offset.Z * edge1.X - offset.X * edge1.Z;
        offsetCrossEdge1.Z = offset.X * edge1.Y - offset.Y * edge1.X;
        v = ray.Direction.X * offsetCrossEdge1.X + ray.Direction.Y * offsetCrossEdge1.Y + ray.Direction.Z * offsetCrossEdge1.Z;
        v *= inverseDeterminant;
        // The hit is inside only when v >= 0 and u + v <= 1; points on an edge count as hits.
        if (v < 0f || u + v > 1f)
        {
            distance = 0f;
            return false;
        }
        rayDistance = edge2.X * offsetCrossEdge1.X + edge2.Y * offsetCrossEdge1.Y + edge2.Z * offsetCrossEdge1.Z;
        rayDistance *= inverseDeterminant;
        if (rayDistance < 0f)
        {
            distance = 0f;
            return false;
        }
        distance = rayDistance;
        return true;
    }

    public static bool IntersectRayTriangle(ref Ray ray, ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3, out Vector3 point)
    {
        float distance;
        if (!IntersectRayTriangle(ref ray, ref vertex1, ref vertex2, ref vertex3, out distance))
        {
            point = Vector3.Zero;
            return false;
        }
        point = ray.Origin + ray.Direction * distance;
        return true;
    }

    /// <summary>
    /// Slab test: distance keeps the largest entry and maxDistance the smallest exit across the
    /// axes. Because distance starts at 0, an origin inside the box returns 0.
    /// </summary>
    public static bool IntersectRayBox(ref Ray ray, ref AxisBox box, out float distance)
    {
        distance = 0f;
        float maxDistance = float.MaxValue;
        // A ray parallel to a slab misses unless its origin already lies between that slab's
        // planes.
        if (FloatMath.IsNearZero(ray.Direction.X))
        {
            if (ray.Origin.X < box.Minimum.X || ray.Origin.X > box.Maximum.X)
            {
                distance = 0f;
                return false;
            }
        }
        else
        {
            float inverseX = 1f / ray.Direction.X;
            float nearX = (box.Minimum.X - ray.Origin.X) * inverseX;
            float farX = (box.Maximum.X - ray.Origin.X) * inverseX;
            // A negative direction component swaps entry and exit.
            if (nearX > farX)
            {
                float swap = nearX;
                nearX = farX;
                farX = swap;
            }
            distance = Math.Max(nearX, distance);
            maxDistance = Math.Min(farX, maxDistance);
            if (distance > maxDistance)
            {
                distance = 0f;
                return false;
            }
        }
        if (FloatMath.IsNearZero(ray.Direction.Y))
        {
            if (ray.Origin.Y < box.Minimum.Y || ray.Origin.Y > box.Maximum.Y)
            {
                distance = 0f;
                return false;
            }
        }
        else
        {
            float inverseY = 1f / ray.Direction.Y;
            float nearY = (box.Minimum.Y - ray.Origin.Y) * inverseY;
            float farY = (box.Maximum.Y - ray.Origin.Y) * inverseY;
            if (nearY > farY)
            {
                float swap = nearY;
                nearY = farY;
                farY = swap;
            }
            distance = Math.Max(nearY, distance);
            maxDistance = Math.Min(farY, maxDistance);
            if (distance > maxDistance)
            {
                distance = 0f;
                return false;
            }
        }
        if (FloatMath.IsNearZero(ray.Direction.Z))
        {
            if (ray.Origin.Z < box.Minimum.Z || ray.Origin.Z > box.Maximum.Z)
            {
                distance = 0f;
                return false;
            }
        }
        else
        {
            float inverseZ = 1f / ray.Direction.Z;
            float nearZ = (box.Minimum.Z - ray.Origin.Z) * inverseZ;
            float farZ = (box.Maximum.Z - ray.Origin.Z) * inverseZ;
            if (nearZ > farZ)
            {
                float swap = nearZ;
                nearZ = farZ;
                farZ = swap;
            }
            distance = Math.Max(nearZ, distance);
            maxDistance = Math.Min(farZ, maxDistance);
            if (distance > maxDistance)
            {
                distance = 0f;
                return false;
            }
        }
        return true;
    }

    public static bool IntersectRayBox(ref Ray ray, ref AxisBox box, out Vector3 point)
    {
        float distance;
        if (!IntersectRayBox(ref ray, ref box, out distance))
        {
            point = Vector3.Zero;
            return false;
        }
        point = ray.Origin + ray.Direction * distance;
        return true;
    }

    /// <summary>
    /// The distance is in units of the direction's length; it matches the geometric distance only
    /// when the direction is normalised. For origin (0,0,-5), direction (0,0,1) and a unit sphere
    /// at the origin: projection = -5, excess = 24, discriminant = 1, distance = 4.
    /// </summary>
    public static bool IntersectRaySphere(ref Ray ray, ref BoundingSphere sphere, out float distance)
    {
        Vector3 offset;
        Vector3.Subtract(ref ray.Origin, ref sphere.Center, out offset);
        float projection = Vector3.Dot(offset, ray.Direction);
        float excess = Vector3.Dot(offset, offset) - sphere.Radius * sphere.Radius;
        // The origin is outside and the ray points away from the centre, so no hit is possible.
        if (excess > 0f && projection > 0f)
        {
            distance = 0f;
            return false;
        }
        float discriminant = projection * projection - excess;
        if (discriminant < 0f)
        {
            distance = 0f;
            return false;
        }
        distance = -projection - (float)Math.Sqrt(discriminant);
        // An origin inside the sphere gives a negative root, which is clamped so the reported hit
        // is the origin itself.
        if (distance < 0f)
        {
            distance = 0f;
        }
        return true;
    }

    public static bool IntersectRaySphere(ref Ray ray, ref BoundingSphere sphere, out Vector3 point)
    {
        float distance;
        if (!IntersectRaySphere(ref ray, ref sphere, out distance))
        {
            point = Vector3.Zero;
            return false;
        }
        point = ray.Origin + ray.Direction * distance;
        return true;
    }

    public static IntersectionResult ClassifyPointToPlane(ref Plane plane, ref Vector3 point)
    {
        float distance;
        Vector3.Dot(ref plane.normal, ref point, out distance);
        // Only an exact zero counts as on the plane; there is no tolerance.
        distance += plane.distance;
        if (distance > 0f)
        {
            return IntersectionResult.Front;
        }
        if (distance < 0f)
        {
            return IntersectionResult.Back;
        }
        return IntersectionResult.Intersecting;
    }

    public static bool IntersectPlanes(ref Plane plane1, ref Plane plane2)
    {
        Vector3 direction;
        Vector3.Cross(ref plane1.normal, ref plane2.normal, out direction);
        float denominator;
        Vector3.Dot(ref direction, ref direction, out denominator);
        // A near-zero cross product of the normals means the planes are parallel or coincident, so
        // there is no single line.
        if (FloatMath.IsNearZero(denominator))
        {
            return false;
        }
        return true;
    }

    public static bool IntersectPlanes(ref Plane plane1, ref Plane plane2, out Ray line)
    {
        Vector3 direction;
        Vector3.Cross(ref plane1.normal, ref plane2.normal, out direction);
        float denominator;
        Vector3.Dot(ref direction, ref direction, out denominator);
        if (FloatMath.IsNearZero(denominator))
        {
            line = default(Ray);
            return false;
        }
        Vector3 temp = plane1.distance * plane2.normal - plane2.distance * plane1.normal;
        Vector3 point;
        Vector3.Cross(ref temp, ref direction, out point);
        line.Origin = point;
        line.Direction = direction;
        // Only the direction is normalised; the origin is built from the unnormalised cross
        // product.
        line.Direction.Normalize();
        return true;
    }

    public static IntersectionResult ClassifyTriangleToPlane(ref Plane plane, ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3)
    {
        IntersectionResult result1 = ClassifyPointToPlane(ref plane, ref vertex1);
        IntersectionResult result2 = ClassifyPointToPlane(ref plane, ref vertex2);
        IntersectionResult result3 = ClassifyPointToPlane(ref plane, ref vertex3);
        // A vertex on the plane, or vertices on both sides, gives Intersecting.
        if (result1 == IntersectionResult.Front && result2 == IntersectionResult.Front && result3 == IntersectionResult.Front)
        {
            return IntersectionResult.Front;
        }
        if (result1 == IntersectionResult.Back && result2 == IntersectionResult.Back && result3 == IntersectionResult.Back)
        {
            return IntersectionResult.Back;
        }
        return IntersectionResult.Intersecting;
    }

    public static IntersectionResult ClassifyBoxToPlane(ref Plane plane, ref AxisBox box)
    {
        Vector3 nearest;
        // Picks the box corner lowest along the normal; the next block picks the highest. If the
        // lowest corner is in front, the whole box is in front; if the highest is behind, the
        // whole box is behind.
        nearest.X = plane.normal.X >= 0f ? box.Minimum.X : box.Maximum.X;
        nearest.Y = plane.normal.Y >= 0f ? box.Minimum.Y : box.Maximum.Y;
        nearest.Z = plane.normal.Z >= 0f ? box.Minimum.Z : box.Maximum.Z;
        Vector3 farthest;
        farthest.X = plane.normal.X >= 0f ? box.Maximum.X : box.Minimum.X;
        farthest.Y = plane.normal.Y >= 0f ? box.Maximum.Y : box.Minimum.Y;
        farthest.Z = plane.normal.Z >= 0f ? box.Maximum.Z : box.Minimum.Z;
        float distance;
        Vector3.Dot(ref plane.normal, ref nearest, out distance);
        if (distance + plane.distance > 0f)
        {
            return IntersectionResult.Front;
        }
        distance = Vector3.Dot(plane.normal, farthest);
        if (distance + plane.distance < 0f)
        {
            return IntersectionResult.Back;
        }
        return IntersectionResult.Intersecting;
    }

    public static IntersectionResult ClassifySphereToPlane(ref Plane plane, ref BoundingSphere sphere)
    {
        float distance;
        Vector3.Dot(ref plane.normal, ref sphere.Center, out distance);
        distance += plane.distance;
        // Compares the signed centre distance with the radius; this assumes a unit normal.
        if (distance > sphere.Radius)
        {
            return IntersectionResult.Front;
        }
        if (distance < -sphere.Radius)
        {
            return IntersectionResult.Back;
        }
        return IntersectionResult.Intersecting;
    }

    public static bool BoxesOverlap(ref AxisBox box1, ref AxisBox box2)
    {
        // Uses strict comparisons, so boxes that only share a face still overlap.
        if (box1.Minimum.X > box2.Maximum.X || box2.Minimum.X > box1.Maximum.X)
        {
            return false;
        }
        if (box1.Minimum.Y > box2.Maximum.Y || box2.Minimum.Y > box1.Maximum.Y)
        {
            return false;
        }
        if (box1.Minimum.Z > box2.Maximum.Z || box2.Minimum.Z > box1.Maximum.Z)
        {
            return false;
        }
        return true;
    }

    public static bool SphereOverlapsBox(ref AxisBox box, ref BoundingSphere sphere)
    {
        Vector3 clamped;
        // The clamped centre is the box point closest to the sphere; comparing squared distances
        // avoids a square root, and touching counts as overlap.
        Vector3.Clamp(ref sphere.Center, ref box.Minimum, ref box.Maximum, out clamped);
        float distance = Vector3.DistanceSquared(sphere.Center, clamped);
        return distance <= sphere.Radius * sphere.Radius;
    }

    public static bool SphereIntersectsTriangle(ref BoundingSphere sphere, ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3)
    {
        Vector3 closest;
        ClosestPointOnTriangle(ref sphere.Center, ref vertex1, ref vertex2, ref vertex3, out closest);
        Vector3 offset = closest - sphere.Center;
        float distance;
        Vector3.Dot(ref offset, ref offset, out distance);
        return distance <= sphere.Radius * sphere.Radius;
    }

    public static bool SpheresOverlap(ref BoundingSphere sphere1, ref BoundingSphere sphere2)
    {
        float radiusSum = sphere1.Radius + sphere2.Radius;
        return Vector3.DistanceSquared(sphere1.Center, sphere2.Center) <= radiusSum * radiusSum;
    }

    public static ContainmentResult BoxContainsPoint(ref AxisBox box, ref Vector3 point)
    {
        if (box.Minimum.X <= point.X && box.Maximum.X >= point.X && box.Minimum.Y <= point.Y && box.Maximum.Y >= point.Y && box.Minimum.Z <= point.Z && box.Maximum.Z >= point.Z)
        {
            return ContainmentResult.Contains;
        }
        return ContainmentResult.Disjoint;
    }

    public static ContainmentResult ClassifyBoxBox(ref AxisBox box1, ref AxisBox box2)
    {
        if (box1.Maximum.X < box2.Minimum.X || box1.Minimum.X > box2.Maximum.X)
        {
            return ContainmentResult.Disjoint;
        }
        if (box1.Maximum.Y < box2.Minimum.Y || box1.Minimum.Y > box2.Maximum.Y)
        {
            return ContainmentResult.Disjoint;
        }
        if (box1.Maximum.Z < box2.Minimum.Z || box1.Minimum.Z > box2.Maximum.Z)
        {
            return ContainmentResult.Disjoint;
        }
        // Contains means box1 fully encloses box2; shared faces still count.
        if (box1.Minimum.X <= box2.Minimum.X && box2.Maximum.X <= box1.Maximum.X && box1.Minimum.Y <= box2.Minimum.Y && box2.Maximum.Y <= box1.Maximum.Y && box1.Minimum.Z <= box2.Minimum.Z && box2.Maximum.Z <= box1.Maximum.Z)
        {
            return ContainmentResult.Contains;
        }
        return ContainmentResult.Intersects;
    }

    public static ContainmentResult ClassifySphereInBox(ref AxisBox box, ref BoundingSphere sphere)
    {
        Vector3 clamped;
        Vector3.Clamp(ref sphere.Center, ref box.Minimum, ref box.Maximum, out clamped);
        float distance = Vector3.DistanceSquared(sphere.Center, clamped);
        if (distance > sphere.Radius * sphere.Radius)
        {
            return ContainmentResult.Disjoint;
        }
        // Contains requires the centre to be at least one radius inside every face, with each box
        // extent greater than the radius.
        if (box.Minimum.X + sphere.Radius <= sphere.Center.X && sphere.Center.X <= box.Maximum.X - sphere.Radius && box.Maximum.X - box.Minimum.X > sphere.Radius && box.Minimum.Y + sphere.Radius <= sphere.Center.Y && sphere.Center.Y <= box.Maximum.Y - sphere.Radius && box.Maximum.Y - box.Minimum.Y > sphere.Radius && box.Minimum.Z + sphere.Radius <= sphere.Center.Z && sphere.Center.Z <= box.Maximum.Z - sphere.Radius && box.Maximum.Z - box.Minimum.Z > sphere.Radius)
        {
            return ContainmentResult.Contains;
        }
        return ContainmentResult.Intersects;
    }

    public static ContainmentResult ClassifyPointInSphere(ref BoundingSphere sphere, ref Vector3 point)
    {
        if (Vector3.DistanceSquared(point, sphere.Center) <= sphere.Radius * sphere.Radius)
        {
            return ContainmentResult.Contains;
        }
        return ContainmentResult.Disjoint;
    }

    public static ContainmentResult ClassifyTriangleInSphere(ref BoundingSphere sphere, ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3)
    {
        ContainmentResult result1 = ClassifyPointInSphere(ref sphere, ref vertex1);
        ContainmentResult result2 = ClassifyPointInSphere(ref sphere, ref vertex2);
        ContainmentResult result3 = ClassifyPointInSphere(ref sphere, ref vertex3);
        // A sphere is convex, so three vertices inside mean the whole triangle is inside.
        if (result1 == ContainmentResult.Contains && result2 == ContainmentResult.Contains && result3 == ContainmentResult.Contains)
        {
            return ContainmentResult.Contains;
        }
        if (SphereIntersectsTriangle(ref sphere, ref vertex1, ref vertex2, ref vertex3))
        {
            return ContainmentResult.Intersects;
        }
        return ContainmentResult.Disjoint;
    }

    /// <summary>
    /// Contains means every one of the box's eight corners lies within the sphere. The first corner
    /// found outside gives Intersects.
    /// </summary>
    public static ContainmentResult ClassifySphereBoxCorners(ref BoundingSphere sphere, ref AxisBox box)
    {
        if (!SphereOverlapsBox(ref box, ref sphere))
        {
            return ContainmentResult.Disjoint;
        }
        float radiusSquared = sphere.Radius * sphere.Radius;
        Vector3 offset;
        offset.X = sphere.Center.X - box.Minimum.X;
        offset.Y = sphere.Center.Y - box.Maximum.Y;
        offset.Z = sphere.Center.Z - box.Maximum.Z;
        if (offset.LengthSquared() > radiusSquared)
        {
            return ContainmentResult.Intersects;
        }
        offset.X = sphere.Center.X - box.Maximum.X;
        offset.Y = sphere.Center.Y - box.Maximum.Y;
        offset.Z = sphere.Center.Z - box.Maximum.Z;
        if (offset.LengthSquared() > radiusSquared)
        {
            return ContainmentResult.Intersects;
        }
        offset.X = sphere.Center.X - box.Maximum.X;
        offset.Y = sphere.Center.Y - box.Minimum.Y;
        offset.Z = sphere.Center.Z - box.Maximum.Z;
        if (offset.LengthSquared() > radiusSquared)
        {
            return ContainmentResult.Intersects;
        }
        offset.X = sphere.Center.X - box.Minimum.X;
        offset.Y = sphere.Center.Y - box.Minimum.Y;
        offset.Z = sphere.Center.Z - box.Maximum.Z;
        if (offset.LengthSquared() > radiusSquared)
        {
            return ContainmentResult.Intersects;
        }
        offset.X = sphere.Center.X - box.Minimum.X;
        offset.Y = sphere.Center.Y - box.Maximum.Y;
        offset.Z = sphere.Center.Z - box.Minimum.Z;
        if (offset.LengthSquared() > radiusSquared)
        {
            return ContainmentResult.Intersects;
        }
        offset.X = sphere.Center.X - box.Maximum.X;
        offset.Y = sphere.Center.Y - box.Maximum.Y;
        offset.Z = sphere.Center.Z - box.Minimum.Z;
        if (offset.LengthSquared() > radiusSquared)
        {
            return ContainmentResult.Intersects;
        }
        offset.X = sphere.Center.X - box.Maximum.X;
        offset.Y = sphere.Center.Y - box.Minimum.Y;
        offset.Z = sphere.Center.Z - box.Minimum.Z;
        if (offset.LengthSquared() > radiusSquared)
        {
            return ContainmentResult.Intersects;
        }
        offset.X = sphere.Center.X - box.Minimum.X;
        offset.Y = sphere.Center.Y - box.Minimum.Y;
        offset.Z = sphere.Center.Z - box.Minimum.Z;
        if (offset.LengthSquared() > radiusSquared)
        {
            return ContainmentResult.Intersects;
        }
        return ContainmentResult.Contains;
    }

    public static ContainmentResult ClassifySphereSphere(ref BoundingSphere sphere1, ref BoundingSphere sphere2)
    {
        float distance = Vector3.Distance(sphere1.Center, sphere2.Center);
        if (sphere1.Radius + sphere2.Radius < distance)
        {
            return ContainmentResult.Disjoint;
        }
        // The second test assumes sphere1 is the larger one: Contains is returned only when
        // sphere2 fits wholly inside sphere1.
        if (sphere1.Radius - sphere2.Radius < distance)
        {
            return ContainmentResult.Intersects;
        }
        return ContainmentResult.Contains;
    }
}
