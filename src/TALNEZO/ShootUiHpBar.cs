using UnityEngine;
using UnityEngine.UI;

namespace TALNEZO
{
    /// <summary>
    /// Name and health bar shown over an enemy unit.
    /// </summary>
    public class ShootUiHpBar : MonoBehaviour
    {
        [SerializeField] Text txtName;
        [SerializeField] Image imgHp;

        public void SetName(string name)
        {
            txtName.text = name;
        }

        public void SetHp(float fill)
        {
            imgHp.fillAmount = fill;
        }
    }
}
