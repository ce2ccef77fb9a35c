/*
 * Base class for the managers that GlobalControl builds. It keeps that GlobalControl for
 * subclasses, and its Awake, Start and Update hooks do nothing until a subclass overrides them.
 */
using UnityEngine;

namespace DigitalColoring
{
    public class BaseManager
    {
        protected GlobalControl globalControl;

        public BaseManager(GlobalControl globalControl)
        {
            this.globalControl = globalControl;
        }

        public virtual void Awake()
        {

        }

        public virtual void Start()
        {

        }

        public virtual void Update()
        {

        }
    }
}
