/*
 * While enabled, orbits this object around the pivot's position and up axis at the GameManager
 * menu rotation speed, scaled by frame time. On disable, the pivot is given back the Euler angles
 * it had when enabling.
 */
using GameControl;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class ShapeRotationOnEnable : MonoBehaviour
    {
        [SerializeField] private Transform _pivotTransform;

        private Vector3 _originalAngles;
        private bool _isActive;

        private void OnEnable()
        {
            _originalAngles = _pivotTransform.eulerAngles;
            _isActive = true;
        }

        private void OnDisable()
        {
            _isActive = false;
            _pivotTransform.rotation = Quaternion.Euler(_originalAngles);
        }

        private void Update()
        {
            if (!_isActive)
            {
                return;
            }

            transform.RotateAround(_pivotTransform.position, _pivotTransform.up, GameManager.Instance.chooseMenuSetting.BlockRotationSpeedInMenu * Time.deltaTime);
        }
    }
}
