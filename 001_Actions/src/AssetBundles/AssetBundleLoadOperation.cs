/*
 * Base types for asset-bundle load operations that a coroutine can yield: MoveNext keeps the
 * enumerator running until IsDone reports true, and Current is always null, so each step just
 * waits a frame. The simulation variant wraps an object that is already available, so it is done
 * at once and never needs updating.
 */
using System;
using System.Collections;

namespace AssetBundles {
    public abstract class AssetBundleLoadOperation : IEnumerator {
        public abstract bool Update ();

        public abstract bool IsDone();

        #region IEnumerator implementation

        public object Current {
            get {
                return null;
            }
        }

        public bool MoveNext () {
            return !IsDone();
        }

        public void Reset () {
        }
        #endregion
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }


    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation {
        UnityEngine.Object m_SimulatedObject;


        public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject) {
            m_SimulatedObject = simulatedObject;
        }

        public override T GetAsset<T>() {
            // The as cast returns null when the wrapped object is not a T.
            return m_SimulatedObject as T;
        }

        public override bool Update() {
            return false;
        }

        public override bool IsDone() {
            return true;
        }
    }
}
