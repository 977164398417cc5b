/*
 * Supplies static helpers for animation timing, bounds and coordinate conversion, dialog creation
 * and font swapping. The timing helpers share the two quadratic curves in _ctrl_pts:
 * GetInterpRatio and CalcCurveVector2 turn time elapsed since a start stamp into a fraction of a
 * duration and shape it through EvaluateBezierPoint3. The bounds helpers read Collider2D or
 * Renderer bounds through GetObjectBound and feed their corners into a Rectanglef, walking
 * BaseObject trees depth-first. The dialog helpers load a prefab from Resources, instantiate it,
 * fill its labels and reparent it under UI Root/Dialog Root, returning null when the prefab is
 * missing. GetDialogDepth and GetMaxDialogDepth scan UIPanel depths so a dialog can be stacked
 * above others.
 */
using UnityEngine;

namespace JellyBubble
{
    public static class Util
    {
        /// <summary>
        /// Scratch vectors reused across calls so EvaluateWorldBoundBox builds each screen corner
        /// without allocating; being static, they are shared by every caller.
        /// </summary>
        private static Vector3f[] _tmpVec = {new Vector3f(), new Vector3f()};

        /// <summary>
        /// tmCurr is a Time.time stamp taken when the motion started; the result is the shaped
        /// progress of that motion at the current frame.
        /// </summary>
        public static double GetInterpRatio(float tmCurr, float duration, bool bIncrease = false)
        {
            int index = bIncrease ? 1 : 0;
            double time = 0.0;
            double pos = 0.0;

            // A start stamp of zero or below counts as no motion in progress, and the finished
            // value 1 is returned at once, whatever bIncrease is.
            if (tmCurr < double.Epsilon)
            {
                return 1;
            }
            // Elapsed seconds since the start; negative if tmCurr lies in the future, which the
            // early return below maps to 0.
            time = Time.time - tmCurr;

            if (bIncrease)
            {
                pos = 1 - (time / duration);
            }
            else
            {
                pos = (time / duration);
            }
            // These early returns give 0 before the start, and 1 (bIncrease false) or -1
            // (bIncrease true) at or past the end. They also cover a duration of 0: the division
            // above then yields infinity or NaN without throwing, and one of these returns wins.
            if (time <= 0) return 0;
            if (time >= duration) return bIncrease ? -1 : 1;
            // With bIncrease true: a quarter of the way in, pos is 0.75 and the result is -(1.5 -
            // 0.5625) = -0.9375.
            return EvaluateBezierPoint3(pos, _ctrl_pts[index]);
        }

        
        /// <summary>
        /// Evaluates a one-dimensional quadratic Bezier whose three control values are x, y and z,
        /// using the Bernstein weights (1-t)², 2t(1-t) and t². With control values (0, 1, 1) this
        /// reduces to 2t - t², so t = 0.5 gives 0.75 and t = 1 gives 1.
        /// </summary>
        public static double EvaluateBezierPoint3(double t, Vector3 ctrl_pts)
        {
            double t2 = 1-t;
            double p = ctrl_pts.x * (t2 * t2) + ctrl_pts.y * (2 * t * t2) + ctrl_pts.z * (t * t);
            return p;
        }

        /// <summary>
        /// Returns the curve value after one frame of a half jump: the frame time divided by the
        /// half-jump duration is the curve parameter. At 60 fps and a half jump of 0.5 s, t is
        /// about 0.0333 and 2t - t² gives about 0.0656.
        /// </summary>
        public static double CalcFreeFallAmount(float halfJumpDuration, float fps)
        {
            float integral = (1.0f / fps) / halfJumpDuration;
            return EvaluateBezierPoint3(integral, _ctrl_pts[0]);
        }
        /// <summary>
        /// Index 0 rises from 0 to 1 fast at first and flattens at the end (2t - t²); index 1 is
        /// the same curve negated. Static field initializers run before any static method, so
        /// declaring the array after its users is harmless.
        /// </summary>
        static Vector3[] _ctrl_pts = { new Vector3(0, 1, 1), new Vector3(0, -1, -1) };

        /// <summary>
        /// Writes into posOut a point that moves linearly in x and along the curve in y from inFr
        /// to inTo, and returns true while the motion is still running.
        /// </summary>
        public static bool CalcCurveVector2(ref Vector3f posOut, float tmCurr, float duration, Vector3f inFr, Vector3f inTo, bool bIncrease = false)
        {
            double pos = 0.0;
            double time = 0.0;
            double y = 0.0;
            int index = bIncrease ? 1 : 0;

            time = Time.time - tmCurr;
            // pos is not clamped, so once time passes duration the x and y below extrapolate
            // beyond inTo; callers rely on the false return to stop.
            pos = time / duration;

            // Clears z so posOut carries only the 2D result.
            posOut.Set(0, 0, 0);

            if (bIncrease)
            {
                y = -1 * (float)EvaluateBezierPoint3(pos, _ctrl_pts[index]);
            }
            else
            {
                y = (float)EvaluateBezierPoint3(pos, _ctrl_pts[index]);
            }

            // Worked case: from (0, 0) to (10, 4) at pos 0.5, x is 0·0.5 + 10·0.5 = 5 and y uses
            // the curve value 0.75, giving 4·0.75 = 3.
            posOut.x = inFr.x * (float)(1 - pos) + inTo.x * (float)pos;
            posOut.y = inFr.y * (float)(1 - y) + inTo.y * (float)y;
            // The point is still written on the last call, so the caller receives the final
            // position together with the false return.
            if (time >= duration) return false;
            return true;
        }

       #region capsensor 2D rect screen to world
        // 카메라 -> 월드
        public static void EvaluateWorldBoundBox(Camera cam, ref Rectanglef rect)
        {
            // A null camera leaves rect untouched, not even reset.
            if (cam != null)
            {
                rect.Reset();

                // Projects the four screen corners (top-left, top-right, bottom-right, bottom-left
                // in pixel space) and grows rect to cover each one's x and y.
                for (uint i = 0; i < 4; i++)
                {
                    switch (i)
                    {
                        case 0:
                            // The z of 0.5 is the world-space distance in front of the camera at
                            // which ScreenToWorldPoint places the point; it only changes the
                            // result for a perspective camera.
                            _tmpVec[0].Set(0, (float)Screen.height, 0.5f);
                            break;
                        case 1:
                            _tmpVec[0].Set(Screen.width, Screen.height, 0.5f);
                            break;
                        case 2:
                            _tmpVec[0].Set(Screen.width, 0, 0.5f);
                            break;
                        case 3:
                            _tmpVec[0].Set(0, 0, 0.5f);
                            break;
                    }

                    Vector3 worldPos = cam.ScreenToWorldPoint(_tmpVec[0].Vec);
                    rect.Expand((Vector2)worldPos);
                }
            }
        }
        #endregion
       /// <summary>
       /// Bound source order is a Collider2D on the object, then a Renderer on it, then the first
       /// Renderer found in its hierarchy.
       /// </summary>
       public static Bounds GetObjectBound(GameObject obj)
       {
           if (obj.GetComponent<Collider2D>() != null)
           {
               return obj.GetComponent<Collider2D>().bounds;
           }
           else if (obj.GetComponent<Renderer>() != null)
           {
               return obj.GetComponent<Renderer>().bounds;
           }
           else
           {
               // have to choose one renderer component of one first child
               Renderer renderer = obj.GetComponentInChildren<Renderer>();
               if (renderer != null)
               {
                   return renderer.bounds;
               }
           }

           // Falls back to an empty Bounds centred at the origin, so callers that expand a box
           // with it will pull the box to include (0, 0).
           return new Bounds();
       }

       /// <summary>
       /// May return null when neither the object nor any descendant has a Renderer.
       /// </summary>
       public static Renderer GetObjectRenderer(GameObject obj)
       {
           if (obj.GetComponent<Renderer>() != null)
           {
               return obj.GetComponent<Renderer>();
           }
           else
           {
               return obj.GetComponentInChildren<Renderer>();
           }
       }
        /////////////////////////////////////////////////////////////////////////////////////
        /// UI Utilities
        /// 
        
        // Dialog
        public static GameObject ShowDialog(string prefabName)
        {
            // Resources.Load looks up the name relative to a Resources folder; a missing asset or
            // one that is not a GameObject makes the method return null without instantiating
            // anything.
            GameObject dialogPrefab = Resources.Load(prefabName) as GameObject;
            if (dialogPrefab != null)
            {
                GameObject goDialog = (GameObject)GameObject.Instantiate(dialogPrefab);
                // GameObject.Find with a slash path needs the dialog root to exist in the scene;
                // if it does not, .transform throws. Assigning parent keeps the world transform,
                // which is why local position and scale are reset right after.
                goDialog.transform.parent = GameObject.Find("UI Root/Dialog Root").transform;
                // This variant offsets the dialog 15 units down; the overloads below centre it at
                // the origin of the dialog root.
                goDialog.transform.localPosition = new Vector3(0, -15, 0);
                goDialog.transform.localScale = new Vector3(1, 1, 1);
                return goDialog;
            }
            return null;
        }
        
        // Basic Message Dialog
        public static GameObject ShowDialog(string prefabName, string msg)
        {
            GameObject dialogPrefab = Resources.Load(prefabName) as GameObject;
            if (dialogPrefab != null)
            {
                GameObject goDialog = (GameObject)GameObject.Instantiate(dialogPrefab);
                Dialog dialog = goDialog.GetComponent<Dialog>();
                // Assumes the prefab carries a Dialog component; without one GetComponent returns
                // null and this call throws.
                dialog.SetStrings(msg);
                goDialog.transform.parent = GameObject.Find("UI Root/Dialog Root").transform;
                goDialog.transform.localPosition = new Vector3(0, 0, 0);
                goDialog.transform.localScale = new Vector3(1, 1, 1);
                return goDialog;
            }
            return null;
        }
        // Basic Message Dialog - btn x3
        public static GameObject ShowThreeBtnDialog(string prefabName, string msg, string btn1, string btn2, string btn3)
        {
            GameObject dialogPrefab = Resources.Load(prefabName) as GameObject;
            if (dialogPrefab != null)
            {
                GameObject goDialog = (GameObject)GameObject.Instantiate(dialogPrefab);
                Dialog_confirmThreeBtns dialog = goDialog.GetComponent<Dialog_confirmThreeBtns>();
                dialog.SetStrings(msg, btn1, btn2, btn3);
                goDialog.transform.parent = GameObject.Find("UI Root/Dialog Root").transform;
                goDialog.transform.localPosition = new Vector3(0, 0, 0);
                goDialog.transform.localScale = new Vector3(1, 1, 1);
                return goDialog;
            }
            return null;
        }

        // Message Dialog
        public static GameObject ShowDialog(string prefabName, string msg, string okTitle, string cancelTitle)
        {
            GameObject dialogPrefab = Resources.Load(prefabName) as GameObject;
            if (dialogPrefab != null)
            {
                GameObject goDialog = (GameObject)GameObject.Instantiate(dialogPrefab);
                Dialog dialog = goDialog.GetComponent<Dialog>();
                dialog.SetStrings(msg, okTitle, cancelTitle);
                goDialog.transform.parent = GameObject.Find("UI Root/Dialog Root").transform;
                goDialog.transform.localPosition = new Vector3(0, 0, 0);
                goDialog.transform.localScale = new Vector3(1, 1, 1);
                return goDialog;
            }
            return null;
        }

        public static GameObject ShowChatPopupNick(float posY = 70f)
        {
            GameObject dialogPrefab = Resources.Load("UI/DialogPopupNick") as GameObject;
            if (dialogPrefab != null)
            {
                GameObject goDialog = (GameObject)GameObject.Instantiate(dialogPrefab);
                // StringTable.Get is taken to return the key itself when no entry exists, so a
                // result equal to the key becomes null and the prefab's own label text is kept.
                string title = StringTable.Get("str.title.set.nickname").Equals("str.title.set.nickname")? null : StringTable.Get("str.title.set.nickname");
                string btnOK = StringTable.Get("str.ok").Equals("str.ok") ? null : StringTable.Get("str.ok");
                string msg = StringTable.Get("str.msg.set.nickname").Equals("str.msg.set.nickname") ? null : StringTable.Get("str.msg.set.nickname");
                string msgPh = StringTable.Get("str.placeholder.type.nickname").Equals("str.placeholder.type.nickname") ? null : StringTable.Get("str.placeholder.type.nickname");

                if (title != null)
                {
                    goDialog.transform.Find("Title").GetComponent<UILabel>().text = title;
                }
                if (btnOK != null)
                {
                    goDialog.transform.Find("BtnOK/Txt").GetComponent<UILabel>().text = btnOK;
                }
                if (msg != null)
                {
                    goDialog.transform.Find("TxtMsg").GetComponent<UILabel>().text = msg;
                }
                if (msgPh != null)
                {
                    goDialog.transform.Find("InputName/TxtName").GetComponent<UILabel>().text = msgPh;
                }
                goDialog.transform.parent = GameObject.Find("UI Root/Dialog Root").transform;
                goDialog.transform.localPosition = new Vector3(0, posY, 0);
                goDialog.transform.localScale = new Vector3(1, 1, 1);
                return goDialog;
            }
            return null;
        }

        // send a comment for newrecord
        public static GameObject ShowCommentDialog(string msgPh)
        {
            GameObject dialogPrefab = Resources.Load("UI/DialogRecordComment") as GameObject;
            if (dialogPrefab != null)
            {
                GameObject goDialog = (GameObject)GameObject.Instantiate(dialogPrefab);
                // Unlike the nickname popup, this one asks ExistString first and uses fixed
                // English text when the key is absent, so every label is always overwritten.
                string widgetName = (StringTable.ExistString("str.title.comment.newrecord")) ? StringTable.Get("str.title.comment.newrecord") : "New Record!";
                string btnOK = (StringTable.ExistString("str.ok")) ? StringTable.Get("str.ok") : "OK";
                string msg = (StringTable.ExistString("str.msg.set.comment")) ? StringTable.Get("str.msg.set.comment") : "Leave a message for your achievement";
                // A null or empty placeholder from the caller is replaced by the table text or its
                // English fallback.
                if (string.IsNullOrEmpty(msgPh))
                {
                    msgPh = (StringTable.ExistString("str.placeholder.type.comment")) ? StringTable.Get("str.placeholder.type.comment") : "Type comment here!";
                }

                goDialog.transform.Find("Title").GetComponent<UILabel>().text = widgetName;
                goDialog.transform.Find("BtnOK/Txt").GetComponent<UILabel>().text = btnOK;
                goDialog.transform.Find("TxtMsg").GetComponent<UILabel>().text = msg;
                goDialog.transform.Find("InputText/Txt").GetComponent<UILabel>().text = msgPh;
                goDialog.transform.parent = GameObject.Find("UI Root/Dialog Root").transform;
                goDialog.transform.localPosition = new Vector3(0, 70, 0);
                goDialog.transform.localScale = new Vector3(1, 1, 1);
                return goDialog;
            }
            return null;

        }

        public static GameObject ShowPopupAlert(string msg, string sub = null)
        {
            GameObject dialogPrefab = Resources.Load("UI/DialogPopupAlert") as GameObject;
            if (dialogPrefab != null)
            {
                GameObject goDialog = (GameObject)GameObject.Instantiate(dialogPrefab);
                goDialog.transform.parent = GameObject.Find("UI Root/Dialog Root").transform;
                goDialog.transform.Find("TxtMsg").GetComponent<UILabel>().text = msg;
                // A null sub hides the TxtSub label entirely; an empty string keeps it visible
                // with no text.
                if (sub != null)
                {
                    goDialog.transform.Find("TxtSub").GetComponent<UILabel>().text = sub;
                }
                else
                {
                    goDialog.transform.Find("TxtSub").GetComponent<UILabel>().gameObject.SetActive(false);
                }
                goDialog.transform.Find("TxtTitle").GetComponent<UILabel>().text = StringTable.Get("str.notice");
                goDialog.transform.Find("BtnOK/Txt").GetComponent<UILabel>().text = StringTable.Get("str.ok");
                goDialog.transform.localPosition = new Vector3(0, 0, 0);
                goDialog.transform.localScale = new Vector3(1, 1, 1);
                return goDialog;
            }
            return null;
        }
        public static GameObject ShowPopupShare(string msg, uint reward, string closeBtn, string shareTwitterBtn, string shareFacebookBtn)
        {
            GameObject dialogPrefab = Resources.Load("UI/Dialog_share") as GameObject;
            if (dialogPrefab != null)
            {
                GameObject goDialog = (GameObject)GameObject.Instantiate(dialogPrefab);
                goDialog.transform.parent = GameObject.Find("UI Root/Dialog Root").transform;
                goDialog.transform.Find("MsgShare").GetComponent<UILabel>().text = msg;
                // The explicit "0" branch is needed because the "#,###" custom format prints
                // nothing for zero; 1234567 formats as 1,234,567 with the current culture's group
                // separator.
                goDialog.transform.Find("RewardAmount/TxtGold/GoldAmount").GetComponent<UILabel>().text = (reward != 0)?string.Format("{0:#,###}", reward) : "0";

                goDialog.transform.Find("BottomButtons/BtnClose/txt").GetComponent<UILabel>().text = closeBtn;
                goDialog.transform.Find("BottomButtons/BtnShareTwitter/txt").GetComponent<UILabel>().text = shareTwitterBtn;
                goDialog.transform.Find("BottomButtons/BtnShareFacebook/txt").GetComponent<UILabel>().text = shareFacebookBtn;
                goDialog.transform.localPosition = new Vector3(0, 0, 0);
                goDialog.transform.localScale = new Vector3(1, 1, 1);
                return goDialog;
            }
            return null;
        }

        public static GameObject ShowSelectData(string msg, string cancelBtn, string cloudBtn, string deviceBtn)
        {
            GameObject dialogPrefab = Resources.Load("UI/Dialog_selectData") as GameObject;
            if (dialogPrefab != null)
            {
                GameObject goDialog = (GameObject)GameObject.Instantiate(dialogPrefab);
                goDialog.transform.parent = GameObject.Find("UI Root/Dialog Root").transform;

                DialogSelectData dlg = goDialog.GetComponent<DialogSelectData>();
                dlg.SetStrings(msg, cancelBtn, cloudBtn, deviceBtn);
                goDialog.transform.localPosition = new Vector3(0, 0, 0);
                goDialog.transform.localScale = new Vector3(1, 1, 1);
                return goDialog;
            }
            return null;
        }

        /// <summary>
        /// Returns one more than the highest UIPanel depth among the root and every child subtree
        /// except the dialog itself, including inactive panels. Root depth 0 with child panels at 3
        /// and 5 gives 6.
        /// </summary>
        public static int GetDialogDepth(GameObject rootObject, Transform dialog)
        {
            // The root must carry a UIPanel; otherwise this line throws.
            int depth = rootObject.GetComponent<UIPanel>().depth;

            for (int i = 0; i < rootObject.transform.childCount; ++i)
            {
                Transform child = rootObject.transform.GetChild(i);
                // Skipping the dialog's own transform keeps its current depth from pushing the
                // result higher each time it is recomputed.
                if (dialog != child)
                {
                    if (child.GetComponent<UIPanel>() != null)
                    {
                        depth = Mathf.Max(depth, child.GetComponent<UIPanel>().depth);
                    }
                    foreach (UIPanel panel in child.GetComponentsInChildren<UIPanel>(true))
                    {
                        depth = Mathf.Max(depth, panel.depth);
                    }
                }
            }

            return depth + 1;
        }

        /// <summary>
        /// Unlike GetDialogDepth, this ignores the root's own panel and adds nothing, returning the
        /// raw maximum, or -1 when no child subtree holds a UIPanel.
        /// </summary>
        public static int GetMaxDialogDepth(GameObject rootObject)
        {
            int depth = -1;

            for (int i = 0; i < rootObject.transform.childCount; ++i)
            {
                Transform child = rootObject.transform.GetChild(i);

                if (child.GetComponent<UIPanel>() != null)
                {
                    depth = Mathf.Max(depth, child.GetComponent<UIPanel>().depth);
                }

                foreach (UIPanel panel in child.GetComponentsInChildren<UIPanel>(true))
                {
                    depth = Mathf.Max(depth, panel.depth);
                }
            }

            return depth;
        }

        #region Misc utils
        
        public static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp;
            temp = lhs;
            lhs = rhs;
            rhs = temp;
        }
        /// <summary>
        /// Resets bbox, then expands it with the bounds of obj and all its descendants.
        /// </summary>
        public static void EvaluateBoundingBox(BaseObject obj, ref Rectanglef bbox)
        {
            bbox.Reset();
            
            // evaluate object's children.
            EvaluateBBoxWithChildren(obj, ref bbox);
            return;
        }
        
        // recusive function. to get total bounding box.
        private static void EvaluateBBoxWithChildren(BaseObject obj, ref Rectanglef bbox)
        {
            // Depth-first walk: each child with its own children is recursed into first, then its
            // bounds are added here, and obj's own bounds come last.
            BetterList<BaseObject> children = obj.Children;

            for (int i = 0; i < children.size; i++)
            {
                BaseObject child = children[i];
                if (child.Children.size > 0)
                {
                    EvaluateBBoxWithChildren(child, ref bbox);
                }
                // Min and max of a 3D Bounds are cast to Vector2, so z extents are dropped; an
                // object without collider or renderer contributes the origin through
                // GetObjectBound.
                Bounds boundChild = GetObjectBound(child.Object);

                bbox.Expand((Vector2)boundChild.min);
                bbox.Expand((Vector2)boundChild.max);
            }

            Bounds boundObj = GetObjectBound(obj.Object);
            bbox.Expand((Vector2)boundObj.min);
            bbox.Expand((Vector2)boundObj.max);
        }
        /// <summary>
        /// Both share types map to the same string-table key; any other value falls through with
        /// the initial key.
        /// </summary>
        public static string GetLinkUrl(SocialShareType type)
        {
            string key = string.Empty;

            if(type == SocialShareType.Common) {
                key = "str.url.link.common";
            } else if(type == SocialShareType.Common2) {
                key = "str.url.link.common";
            }
            return StringTable.Get(key);
        }

        /// <summary>
        /// GetLanguageCode : 디바이스에 설정된 Language 를 확인해서 현재 게임에서 서비스하는 언어 지원 유무를 판단한다
        /// </summary>
        /// <returns></returns>
        public static string GetLanguageCode()
        {
            // English is the default for every system language not listed below.
            string lang = "en";

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    lang = "ko";
                    break;
                case SystemLanguage.Japanese:
                    lang = "ja";
                    break;
                // Only SystemLanguage.Chinese matches here; the separate ChineseSimplified and
                // ChineseTraditional values go to the default and yield en.
                case SystemLanguage.Chinese:
                    lang = "ch";
                    break;
                default:
                    break;
            }

            return lang;
        }

        /// <summary>
        /// GetAppropriatePosition UI 좌표 얻기
        /// </summary>
        /// <returns></returns>
        public static Vector3 GetAppropriatePosition(Camera mainCam, Camera uiCam, GameObject target, GameObject objPos, GameObject std, GameObject parent = null)
        {
            Vector3 posMine = new Vector3(0, 0, 0);
            // Both target and objPos must be non-null, otherwise the origin is returned.
            if (target != null && objPos != null)
            {
                Vector3 chestForMe; 
                // With a parent, the anchor's world position is first expressed in the parent's
                // local space, and that value is then handed to the main camera as a world point.
                if (parent != null)
                {
					// convert chestPos to parent's local position from the world's
					chestForMe = parent.transform.worldToLocalMatrix.MultiplyPoint(objPos.transform.position);
				}
				else
				{
	                chestForMe = objPos.transform.position;
				}
				
				// get viewport position with world position
				Vector3 viewChestPos = mainCam.WorldToViewportPoint(chestForMe);
				
				// convert viewport to uiWorld position
				Vector3 uiChestPos = uiCam.ViewportToWorldPoint(viewChestPos);
				
				// convert uiWorld to its local position
				if (std != null)
				{
					posMine = std.transform.worldToLocalMatrix.MultiplyPoint(uiChestPos);
				}
				else
				{
					posMine = uiCam.transform.worldToLocalMatrix.MultiplyPoint(uiChestPos);
				}
				// z is zeroed so the result lies on the UI plane regardless of the depth picked up
				// through the viewport conversion.
				posMine.z = 0;
				return posMine;
			}
			return posMine;
		}


		/// <summary>
		/// Maps a pixel position measured by the UI camera to a world point seen by the main
		/// camera, going through the shared viewport space; posScreen.z carries through as the
		/// distance from the main camera.
		/// </summary>
		public static Vector3 UnProject(Camera mainCam, Camera uiCam, Vector3 posScreen)
		{
			// 스크린의 픽셀 위치(screenPos)가 주어졌을 때, 카메라는 해당 위치를 볼 수 밖에 없고, 그 빛은 isect 곳에서 산란, 반사되므로 viewport 에서의 position 을 구할 수 있다. 
			Vector3 viewPos = uiCam.ScreenToViewportPoint(posScreen);

			// uiCamera viewport 로부터 world 로 변환
			Vector3 posWorld= mainCam.ViewportToWorldPoint(viewPos);

			return posWorld;
		}

		// replace fonts recursivelly
		public static void ChangeFont(string fontSrc, string fontDst, Transform transform)
		{
			// The true argument includes labels on inactive objects, so hidden UI is converted
			// too.
			UILabel[] labels = transform.GetComponentsInChildren<UILabel>(true);
			if(labels.Length > 0)
			{
				// The replacement font is loaded once and shared; if it cannot be loaded no label
				// is changed.
				Font f = Resources.Load<Font>(fontDst);
				if(f != null)
				{
					foreach(UILabel label in labels)
					{
						// Only labels using a dynamic font whose asset name exactly equals fontSrc
						// are switched; labels with no trueTypeFont set are left alone.
						if(label.trueTypeFont != null && label.trueTypeFont.name.Equals(fontSrc))
						{
							label.trueTypeFont = f;
						}
					}
				}
			}
		}
        #endregion
    }
}
