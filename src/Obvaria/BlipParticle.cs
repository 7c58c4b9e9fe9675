/*
 * Exposes a MeshRenderer that is either assigned in the inspector or, when left empty, fetched
 * from the same GameObject on first read and then cached.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Obvaria
{
	public class BlipParticle : MonoBehaviour
	{

        [SerializeField]
        private MeshRenderer _meshRenderer;
        public MeshRenderer meshRenderer
        {
            get
            {
                if (_meshRenderer == null)
                {
                    _meshRenderer = GetComponent<MeshRenderer>();
                }

                return _meshRenderer;
            }
        }
	}
}
