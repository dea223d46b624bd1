/*
 * Switches a flower's sprites between fire, ice and magic looks and between a ready state and a
 * bud state. Each UIFLowerElement holds one sprite and its three sprite names. The Set methods
 * store the element and rename every sprite, while m_isReady swaps the ready and bud groups and
 * toggles the particles. Start reapplies the serialized element and readiness.
 */
using UnityEngine;

public class UIFlower : MonoBehaviour
{
	public UIFLowerElement[] m_elements;
	[SerializeField]
	public ParticleSystem m_particles;
	[SerializeField]
	private Material[] m_particleMaterials;

	[System.Serializable]
	public class UIFLowerElement
	{
		public string name;
		public UISprite sprite;
		public string fire;
		public string ice;
		public string magic;
	}

	[SerializeField]
	private Elemental elemental;
	public Elemental m_elemental
	{
		get { return elemental; }
		set { SetElemental(value); }
	}

	[SerializeField]
	private GameObject m_setReady;
	[SerializeField]
	private GameObject m_setBud;

	[SerializeField]
	private bool isReady = true;
	public bool m_isReady
	{
		get { return isReady; }
		set
		{
			isReady = value;
			// The material is picked by the element's integer value, so m_particleMaterials must
			// follow the Elemental enum's order and length.
			m_particles.GetComponent<ParticleSystemRenderer>().material = m_particleMaterials[(int)elemental];
			NGUITools.SetActive(m_setReady, value);
			NGUITools.SetActive(m_particles.gameObject, value);
			NGUITools.SetActive(m_setBud, !value);
		}
	}
	
	private void Start()
	{
		// Start shows the ready or bud group but leaves the particle object and its material as
		// they are; only the m_isReady setter changes those.
		SetElemental(m_elemental);
		NGUITools.SetActive(m_setReady, isReady);
		NGUITools.SetActive(m_setBud, !isReady);
	}
	
	public void SetFire()
	{
		elemental = Elemental.Fire;
		foreach (UIFLowerElement element in m_elements)
		{
			if (element.sprite != null)
			{
				// Elements without a sprite are skipped.
				element.sprite.spriteName = element.fire;
				element.sprite.SetDirty();
			}
		}
	}

	public void SetElemental(Elemental e)
	{
		// A value outside these three cases leaves both the sprites and the stored element
		// unchanged.
		switch (e)
		{
			case Elemental.Fire: SetFire(); break;
			case Elemental.Ice: SetIce(); break;
			case Elemental.Magic: SetMagic(); break;
		}
	}
	
	public void SetIce()
	{
		elemental = Elemental.Ice;
		foreach (UIFLowerElement element in m_elements)
		{
			if (element.sprite != null)
			{
				element.sprite.spriteName = element.ice;
				element.sprite.SetDirty();
			}
		}
	}
	
	public void SetMagic()
	{
		elemental = Elemental.Magic;
		foreach (UIFLowerElement element in m_elements)
		{
			if (element.sprite != null)
			{
				element.sprite.spriteName = element.magic;
				element.sprite.SetDirty();
			}
		}
	}
}
