/*
 * Get and set access to an object's position, Euler angles and scale, plus Comfirm and bounds
 * recomputation.
 */
using UnityEngine;

public interface ITransformTarget
{
      Vector3 GetPosition();
      Vector3 GetEulerAngles();
      Vector3 GetScale();
      void SetPosition(Vector3 position);
      void SetEulerAngles(Vector3 angle);
      void SetLocalScale(Vector3 scale);
	void Comfirm();

      Bounds ReComputeBounds();
}
