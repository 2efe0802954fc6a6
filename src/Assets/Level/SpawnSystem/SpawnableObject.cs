/*
 * Defines serializable spawn data for levels, together with a simple object pool. Each
 * SpawnableObject clones its Original prefab under a parent on demand and reuses clones that are
 * inactive. A Level groups fixed and listed Sections plus Environments, and Sections chain to
 * follow-up sections through SectionTwo wrappers. Init must run before GetGameObject, because Init
 * creates the pool list and sets the parent. Each clone gets a Deactivator, which turns the clone
 * off once it falls behind the player and so returns it to the pool.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace Dallevex.SpawnSystem
{
    [Serializable]
    public abstract class SpawnableObject
    {
        [SerializeField]
        public GameObject Original;

        public Transform parent;

        /// <summary>
        /// Holds every clone ever created for this entry; the inactive ones are free for reuse.
        /// </summary>
        private List<GameObject> objects;

        private bool inited;

        /// <summary>
        /// Replaces the pool with an empty list, so a second call forgets earlier clones without
        /// deactivating them.
        /// </summary>
        public virtual void Init(Transform parent)
        {
            inited = true;
            this.parent = parent;
            objects = new List<GameObject>();
        }

        public string Name
        {
            get
            {
                if (Original != null)
                    return Original.name;
                return "<has no gameObject>";
            }
        }

        /// <summary>
        /// Returns the first inactive clone, or instantiates a new one when all clones are active,
        /// then activates it. A new clone is named from the parent and the pool size before adding:
        /// a parent "Obstacles" with two clones yields "Obstacles - 2". Any failure, such as a call
        /// before Init, is rethrown as a UnityException that reports whether parent is null and
        /// whether Init ran.
        /// </summary>
        public virtual GameObject GetGameObject()
        {
            try
            {
                GameObject clone = objects.FirstOrDefault(p => p.activeSelf == false);
                if (clone == null)
                {
                    clone = UnityEngine.Object.Instantiate(Original) as GameObject;
                    clone.transform.parent = parent;
                    clone.name = parent.gameObject.name + " - " + objects.Count();
                    clone.AddComponent<Deactivator>();
                    objects.Add(clone);
                }
                clone.SetActive(true);
                return clone;
            }
            catch
            {
                throw new UnityException("ERROLLLLL with " + Original.name + " |||| IS PARENT NULL? " + (parent == null) + " |||| IS INITIATED? " + inited);
            }
        }

        /// <summary>
        /// Returns every clone to the pool by deactivating it; no clone is destroyed.
        /// </summary>
        public void DeactivateAll()
        {
            objects.ForEach(o => { o.SetActive(false); });
        }
    }

    [System.Serializable]
    public class Environment : SpawnableObject
    {
        [SerializeField]
        public bool CanRotate;

        [SerializeField]
        public bool CurrentlyVisibleInEditor;

        public Environment()
        {
            CanRotate = true;
            CurrentlyVisibleInEditor = true;
        }
    }

    [System.Serializable]
    public class Level
    {
        [SerializeField]
        public Section _End;

        [SerializeField]
        public Section _Slide;

        [SerializeField]
        public Section _Standard;

        [SerializeField]
        public List<Section> SpecialSections;

        [SerializeField]
        public List<Section> RandomSections;

        [SerializeField]
        public List<Environment> Environments;

        [SerializeField]
        public Color FogAndBackgroundColor;

        [SerializeField]
        public Color AmbientColor;

        [SerializeField]
        public Vector2 CurvedOffset;

        [SerializeField]
        public string Name;

        [SerializeField]
        public bool CurrentlyVisibleInEditor;

        [SerializeField]
        public bool showRandomSectionsInEditor;

        [SerializeField]
        public bool showSpecialSectionsInEditor;

        [SerializeField]
        public bool showEnvironmentsInEditor;

        public Level()
        {
            
        }

        /// <summary>
        /// Lists sections in a fixed order: _End, _Slide, _Standard, then SpecialSections, then
        /// RandomSections. Unset single slots are added as they are, and a null list makes ForEach
        /// throw.
        /// </summary>
        public List<Section> GetAllSections()
        {
            List<Section> sections = new List<Section>();
            sections.Add(_End);
            sections.Add(_Slide);
            sections.Add(_Standard);
            SpecialSections.ForEach(s => { sections.Add(s); });
            RandomSections.ForEach(s => { sections.Add(s); });
            return sections;
        }
    }

    [System.Serializable]
    public class Obstacle : SpawnableObject
    {
        [SerializeField]
        public ObstacleType Type;

        public Obstacle()
        {
        }
    }

    [System.Serializable]
    public class Section : SpawnableObject
    {
        [SerializeField]
        public bool UsesRandomEnvironment;

        [SerializeField]
        public bool CanRotate;

        [SerializeField]
        public Vector3 Displacement;

        [SerializeField]
        public bool CurrentlyVisibleInEditor;

        [SerializeField]
        public bool CurrenlyShowingNextSections;

        public GameObject lastUseWhenRotated;

        [SerializeField]
        public List<SectionTwo> NextSections;

        [SerializeField]
        public SectionTwo UseWhenRotated;
        
        public Section() : base()
        {
            UsesRandomEnvironment = true;
            CanRotate = true;
            CurrentlyVisibleInEditor = true;
        }

        public override void Init(Transform parent)
        {
            base.Init(parent);
        }
    }

    [System.Serializable]
    public class SectionTwo
    {
        public Section section;

        public SectionTwo()
        {

        }
    }
}
