/*
 * Spawns a set number of butterflies of one type when activated, places each at a fixed point,
 * passes each to an optional setup callback, and keeps them in a list. CheckCompleted always
 * returns false, so this node never reports completion through its own check.
 */
#region usings
using Flutter.Data;
using Flutter.Managers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#endregion

namespace Flutter.Quest
{
    public class QuestMultipleButterflies : QuestNode
    {
        #region fields
        ButterflyManager _butterflyManager;
        IList<ButterflyInstance> _butterflies = new List<ButterflyInstance>();

        int _butterflyCount;
        string _butterflyId;

        Action<ButterflyInstance> _onCreateAction;
        #endregion

        #region public API

        public QuestMultipleButterflies(string id, int day, ButterflyManager butterflyManager, int butterflyCount, string butterflyId, 
            Action<ButterflyInstance> onCreateAction) : base(id, day)
        {
            _butterflyManager = butterflyManager;
            _butterflyCount = butterflyCount;
            _butterflyId = butterflyId;
            _onCreateAction = onCreateAction;
        }

        public override void OnActive()
        {
            // A count of zero or less spawns nothing.
            for (int i = 0; i < _butterflyCount; ++i)
            {
                ButterflyInstance butterfly = _butterflyManager.AddButterfly(_butterflyId);
                // Every butterfly starts at the same world point. The callback runs afterward, so
                // it can move or set up each one.
                butterfly.Controller.transform.position = new Vector3(6.66f, 4.57f, 11.83f);

                if (_onCreateAction != null)
                {
                    _onCreateAction(butterfly);
                }

                _butterflies.Add(butterfly);
            }
        }

        public override void OnComplete()
        {

        }

        public override bool CheckCompleted()
        {
            return false;
        }
        #endregion

    }
}
