/*
 * Builds and maintains one vertical section of the scrolling map: a normal section of randomly
 * placed blocks that carry enemies and items, a bonus section tiled from gold-section templates,
 * or semiboss rows of rainbow items. A fever mode swaps those contents for a grid of gold. Each
 * generator fills Children with pooled objects from GameDataManager. DecideMovableObjectRange then
 * sets travel ranges, and Regenerate sorts the children into horizontal bands for lookups. All
 * methods work on shared state: scratch vectors and rectangles, the fitted grid fields and
 * _gridIndices. TranslateAltitude later shifts the section, its bands and its child boxes together
 * as the map scrolls.
 */
using UnityEngine;
using System.Collections.Generic;
using JellyBubble;

public sealed class MapTerrain : BaseObject
{
  // enum ----
  public enum TerrainStat
  {
    /// <summary>
    /// These values are cast to BaseObject.ObjectStat and raised on this terrain, so they act as
    /// extra stat flags beside the base ones. SetFever refuses a second fill until ResetFever
    /// clears this flag.
    /// </summary>
    SetFever = 0x00001000,
    /// <summary>
    /// Raised by SetCountableItem and cleared by ResetCountableItem.
    /// </summary>
    SetCountableItem = 0x00002000,
  }

  // private members ----
  //  const
  private const int _INDEX_TYPE_EMPTY = 0;
  /// <summary>
  /// Digit codes read from section template strings through GetPrefabByNumber. A digit of 0 marks
  /// an empty cell, and digits with no code here, such as 6 and 7, map to no item.
  /// </summary>
  private const int _INDEX_TYPE_GOLD = 1;
  private const int _INDEX_TYPE_POTION = 2;
  private const int _INDEX_TYPE_BOOST = 3;
  private const int _INDEX_TYPE_BUBBLE = 4;
  private const int _INDEX_TYPE_RAINBOW = 5;
  /// <summary>
  /// Picks gold, boost or potion by the weights in _itemBonusRate.
  /// </summary>
  private const int _INDEX_TYPE_RANDOM = 8;
  /// <summary>
  /// Yields a rainbow item like _INDEX_TYPE_RAINBOW. In semiboss rows it also sets a bit in the
  /// returned mask.
  /// </summary>
  private const int _INDEX_TYPE_WARNING = 9;

  private const int _CRIT_MOVABLE_BLOCK = 2;
  private const int _CRIT_FRAGILE_BLOCK = 3;

  /// <summary>
  /// Height of one spatial band in Regenerate. OnGenerateNormal also uses it as the section length
  /// when no Constants component was found.
  /// </summary>
  private const float _SPATIAL_SET_SIZE = 10f;

  //  var
  private int _gridNum;
  /// <summary>
  /// Countable items left in this section. SetCountableItem sets it and DecreaseCountableItem
  /// lowers it, never below 0.
  /// </summary>
  private int _remainItemCount;
  /// <summary>
  /// Cell width after fitting: the requested size is adjusted so that a whole number of cells spans
  /// the section width exactly.
  /// </summary>
  private float _gridSize;
  private float _enemyDamage;
  /// <summary>
  /// Cumulative-roll weights for random bonus items. They are refilled from config on every
  /// GetPrefabByNumber call.
  /// </summary>
  private float[] _itemBonusRate;
  /// <summary>
  /// Scratch vectors reused by every method. [0] is general scratch. [1] holds a second point, or
  /// in OnGenerateBonus the position of the last placed item.
  /// </summary>
  private Vector3f[] _tmpVec;
  /// <summary>
  /// [0] is the moving block rectangle in OnGenerateNormal and later the travel box in
  /// DecideMovableObjectRange. [1] is the template footprint in OnGenerateBonus.
  /// </summary>
  private Rectanglef[] _tmpRect;

  //  ref
  private Constants _commonDef;
  /// <summary>
  /// Only checked for null: OnGenerateNormal builds nothing without it.
  /// </summary>
  private Jellyking _jellyking;

  /// <summary>
  /// Item types rolled for the block being built. Its eight slots fit one pet plus all seven item
  /// kinds.
  /// </summary>
  private BaseObject.ObjectType[] _addItems;
  /// <summary>
  /// Bubble offsets 0 to 4 whose user stat flag is off, filled by GetPrefabByNumber.
  /// </summary>
  private int[] _idxAvailableBubbles;

  private BaseObject _parent;
  /// <summary>
  /// Free grid cells of the current block, refilled by EnumerateAvailableIndex before each enemy or
  /// item placement.
  /// </summary>
  private BetterList<int> _gridIndices;
  /// <summary>
  /// Horizontal bands of the section, each listing the Children indices inside it. Regenerate grows
  /// this list but never shrinks it.
  /// </summary>
  private BetterList<SpatialSet> _spatialSets;

  // properties ----
  public BaseObject Parent
  {
    get { return _parent; }
    set { _parent = value; }
  }

  public Rectanglef[] TempRect
  {
    get { return _tmpRect; }
  }

  public BetterList<SpatialSet> SpatialSets
  {
    get { return _spatialSets; }
  }


  // constructor
  public MapTerrain() {
    _tmpVec = new Vector3f[] {new Vector3f(), new Vector3f(), new Vector3f()};
    _tmpRect = new Rectanglef[] {new Rectanglef(), new Rectanglef()};
    _addItems = new BaseObject.ObjectType[8];
    _idxAvailableBubbles = new int[5];
    _itemBonusRate = new float[3];
    _gridIndices = new BetterList<int>();
    _spatialSets = new BetterList<SpatialSet>();

    _commonDef = GameObject.Find("MainGameObject").GetComponent<Constants>();
    _jellyking = GameObject.Find("Root/Jellyking").GetComponent<Jellyking>();
    // Reset runs last so that the counters start at zero once the arrays exist.
    Reset();
  }


  /// <summary>
  /// Declared with new, so it hides rather than overrides BaseObject.Reset: a call through a
  /// BaseObject reference runs only the base version. Spatial bands and the bonus weights are not
  /// cleared here.
  /// </summary>
  public new void Reset() {
    base.Reset();
    _gridNum = 0;
    _remainItemCount = 0;
    _gridSize = 0f;
    _enemyDamage = 0f;

    for (int i = 0; i < _tmpVec.Length; i++) {
      _tmpVec[i].Reset();
    }

    _gridIndices.Clear();
  }

  /// <summary>
  /// Fills a normal section from bottom to top. Each block is offset from the previous one by a
  /// random column step and a clamped rise. The return value is the gap between the section top and
  /// the last child, which the next call takes as lastAlt. A typeInit of BlockStart places two
  /// starting blocks, any other non-zero typeInit adds one random pet, and a non-zero typeLast caps
  /// the section with a block of that type.
  /// </summary>
  public float OnGenerateNormal(Rectanglef rectClient, uint idxStage, float gridSize, float lastAlt, BaseObject.ObjectType typeInit = 0, BaseObject.ObjectType typeLast = 0) {
    int i, j;
    uint idxPrefab, idxStat;
    float rand;
    float jumpMin, jumpMax, eps;
    float airialJumpX, airialJumpY;
    float multFactorLevel, multFactorEnemy, rowPerSection;

    // An index past the stage table falls back to the last stage, so higher stages reuse its
    // rates.
    Protocol.MsgStage msgStage = GameDataManager.instance.GetStageByIndex((int)idxStage);
    if (msgStage == null) {
      msgStage = GameDataManager.instance.GetLastStage();
    }
    // Enemy damage is read before the _jellyking guard, so it updates even when nothing is
    // generated.
    CalcBasicEnemyDamage();

    // Five block variant weights, two enemy weights and seven item chances. Their order matches
    // the enum offsets added to types below.
    float[] blockRate = {msgStage.rateBlock1, msgStage.rateBlock2, msgStage.rateBlock3, msgStage.rateBlock4, msgStage.rateBlock5};
    float[] enemyRate = {msgStage.rateGhost, msgStage.rateSpike};
    float[] itemRate = {msgStage.rateFlower, msgStage.rateNinja, msgStage.rateOverwhelming, 
      msgStage.rateJetpack, msgStage.rateGiant, msgStage.rateMagnet, msgStage.ratePet};

    BaseObject.ObjectType typeBlock = BaseObject.ObjectType.None;
    BaseObject.ObjectType typeEnemy = BaseObject.ObjectType.None;

    Rectanglef rectBlock = _tmpRect[0];

    MapBlock block = null;

    bool isWarning = false;
    bool isFinished = false;
    bool blockMovingFlag = false;

    Protocol.MsgSetting msgSetting;
    if (_jellyking == null) return lastAlt;

    eps = Constants.GeneralConstants._singleFloatEpsilonPico;
    msgSetting = GameDataManager.GetSetting("jump_length_normal");
    airialJumpX = (msgSetting == null ? 4f : msgSetting.v_float);
    multFactorLevel = (_commonDef != null ? _commonDef.mapConfig._commonScale : 1f);
    multFactorEnemy = (_commonDef != null ? _commonDef.mapConfig._enemyScale : 1f);

    // Section height in world units; the block rectangle climbs until it leaves this height.
    rowPerSection = (_commonDef != null ? _commonDef.mapConfig._sectionLength : _SPATIAL_SET_SIZE);

    _tmpVec[0].Set(0f, 0f, 0f);
    BBox.Set(_tmpVec[0].Vec, rectClient.Width(), rowPerSection);
    Object.transform.parent = GameObject.Find("Root/Map").transform;
    Object.transform.localPosition = _tmpVec[0].Vec;
    Type = BaseObject.ObjectType.TerrainSection_Normal;

    // Fit the grid to the width. For example, a width of 10 with gridSize 1.5 gives _gridNum 6,
    // and _gridSize becomes 10/6 ≈ 1.667.
    rand = rectClient.Width() / gridSize;
    _gridNum = (int)rand;
    _gridSize = rectClient.Width() / _gridNum;

    rand = rowPerSection / _gridSize;
    j = (int)rand;
    airialJumpY = _gridSize;

    // airialJumpY ends as the highest whole multiple of _gridSize that does not exceed the jump
    // length, within the section's row count. With _gridSize 1.25 and a jump of 4, the loop breaks
    // at i = 4 and leaves 3.75. If the section has no full row, the starting value of _gridSize
    // stays.
    for (i = 0; i < j; i++) {
      if (i * _gridSize > airialJumpX) {
        break;
      }
      airialJumpY = i * _gridSize;
    }
    // The stage's min and max factors scale that height into the clamp range for later rises.
    jumpMin = airialJumpY * msgStage.minJumpHeight;
    jumpMax = airialJumpY * msgStage.maxJumpHeight;

    // The placement rectangle starts as the bottom grid row of the section.
    rectBlock.SetBottom(BBox.Bottom());
    rectBlock.SetTop(BBox.Bottom() + _gridSize);
    // Two start blocks go at mirrored x positions; the sign flips before each insert, so -3.59
    // comes first. The rectangle is then raised by half a start block's height. If both inserts
    // fail, _tmpVec[0] is still zero and nothing moves.
    if (typeInit == BaseObject.ObjectType.BlockStart) {
      float xPos = 3.59f;
      for (i = 0; i < 2; i++) {
        xPos *= -1;
        block = InsertBlock(typeInit, rectBlock, multFactorLevel);
        if (block != null) {
          _tmpVec[1].Set(xPos, rectClient.Bottom() + (block.BBox.Height() / 2), 0f);
          block.SetPosition(_tmpVec[1]);
          _tmpVec[0].Set(0f, (block.BBox.Height() / 2), 0f);
        }
      }
      rectBlock.Translate(_tmpVec[0].Vec);
    }

    do {
      do {
        typeBlock = BaseObject.ObjectType.None;
        typeEnemy = BaseObject.ObjectType.None;

        // Integer Random.Range excludes its maximum. The rise is therefore 1 to
        // airialJumpY/_gridSize - 1 rows, and the column step is 1 to _gridNum - 1.
        idxPrefab = (uint)UnityEngine.Random.Range(1, (int)(airialJumpY / _gridSize));
        idxStat = (uint)UnityEngine.Random.Range(1, _gridNum);
        // The previous block's movability is passed in, so two movable blocks never come one after
        // the other.
        typeBlock = GetBlockType(msgStage, blockMovingFlag);

        // Cumulative roll over the variant weights, skipping near-zero ones. With weights 0.5,
        // 0.3, 0.2 and rand 0.65, the first test fails, rand becomes 0.15 and variant 1 is picked.
        // If rand passes every weight, the variant stays 0.
        int cntTypeBlock = 0;
        rand = UnityEngine.Random.Range(0f, 1f);
        for (i = 0; i < blockRate.Length; i++) {
          if (blockRate[i] > eps) {
            if (rand < blockRate[i]) {
              cntTypeBlock = i;
              break;
            } else {
              rand -= blockRate[i];
            }
          }
        }

        // Clamp the variant to the number each family has: normal blocks keep 0 to 4, fragile ones
        // map 3 to 1 and 4 to 2, and movable ones keep 0 or 1.
        if (!IsNormalBlock(typeBlock)) {
          if (IsFragileBlock(typeBlock)) {
            if (cntTypeBlock >= 3) {
              switch (cntTypeBlock) {
              case 3: cntTypeBlock = 1; break;
              case 4: cntTypeBlock = 2; break;
              }
            }
          } else {
            if (cntTypeBlock >= 2) {
              cntTypeBlock %= 2;
            }
          }
        }

        // Variants are consecutive enum values after the family's first type.
        typeBlock += cntTypeBlock;
        if (IsMovableBlock(typeBlock)) {
          blockMovingFlag = true;
          if (IsVertivalMovableBlock(typeBlock)) {
            // A vertical mover rises by the full jump length in grid rows instead of the random
            // rise.
            idxPrefab = (uint)(airialJumpX / _gridSize);
          }
        } else {
          blockMovingFlag = false;
        }

        // Only variants above 0 can carry an enemy. A single cumulative roll picks at most one,
        // and enemy types are consecutive from 68 in enemyRate order.
        if (cntTypeBlock > 0) {
          // build enemy -------------------------------------------------------
          rand = UnityEngine.Random.Range(0f, 1f);
          for (i = 0; i < enemyRate.Length; i++) {
            if (enemyRate[i] > eps) {
              if (rand < enemyRate[i]) {
                typeEnemy = (BaseObject.ObjectType)(68 + i);
                break;
              } else {
                rand -= enemyRate[i];
              }
            }
          }
        }


        // generate item -------------------------------------------------------
        j = 0;
        // The pet goes only to the first block built, because typeInit is cleared after use. Its
        // kind is drawn at insertion.
        if (typeInit != 0 && typeInit != BaseObject.ObjectType.BlockStart) {
          // pet item
          _addItems[j++] = BaseObject.ObjectType.Bubble_Pet1;
          typeInit = BaseObject.ObjectType.None;
        }
        // Each item kind gets its own independent roll, so one block can carry several items.
        for (i = 0; i < itemRate.Length; i++) {
          rand = UnityEngine.Random.Range(0f, 1f);
          if (itemRate[i] > eps && rand < itemRate[i]) {
            // Item types are consecutive from 40 in the same order as itemRate; _addItems holds 8
            // slots, enough for one pet plus all 7 rolled items when typeInit is set.
            _addItems[j++] = (BaseObject.ObjectType)(40 + i);
          }
        }
        // Once a full jump from the current rectangle would pass the section top,
        // GetSpecificBlockPosition positions the final typeLast block. It gets no enemy or items,
        // and isWarning ends the inner loop.
        if (typeLast != 0 && rectBlock.Top() + airialJumpY > BBox.Top()) {
          GetSpecificBlockPosition(rectBlock, airialJumpY);
          typeBlock = typeLast;
          typeEnemy = BaseObject.ObjectType.None;
          j = 0; // item is not supported when at the last bound of block
          isWarning = true;
        } else {
          // The rise is measured against the carried-over gap. After the first block it is clamped
          // to [jumpMin, jumpMax].
          float deltaY = idxPrefab * _gridSize - lastAlt;

          if (Children.size > 0) {
            if (deltaY < jumpMin) {
              deltaY = jumpMin;
            } else if (deltaY > jumpMax) {
              deltaY = jumpMax;
            }
          } else {
            // No clamp applies to the first block. Instead, lastAlt is subtracted once more,
            // results below eps become 0, and lastAlt is zeroed so that later rises use idxPrefab
            // heights alone.
            deltaY -= lastAlt;
            if (deltaY < eps) {
              deltaY = 0f;
            }
            lastAlt = 0f;
          }

          // The x step accumulates across blocks. InsertBlock wraps a center that leaves the
          // section back by one width.
          _tmpVec[0].Set(idxStat * _gridSize, deltaY, 0f);
          rectBlock.Translate(_tmpVec[0].Vec);
        }

        // A rectangle that leaves the section vertically ends generation before any block is
        // inserted there.
        if (rectBlock.Top() > BBox.Top() || rectBlock.Bottom() < BBox.Bottom()) {
          // finish generating this section
          isFinished = true;
          break;
        }
        block = InsertBlock(typeBlock, rectBlock, multFactorLevel);
        if (block != null) {
          if (typeEnemy != 0) {
            InsertEnemy(typeEnemy, block, multFactorEnemy);
          }
          if (j > 0) {
            for (i = 0; i < j; i++) {
              if (_addItems[i] == BaseObject.ObjectType.Bubble_Pet1) {
                // Integer Random.Range excludes its maximum, hence the + 1 so that Bubble_Pet10
                // can be drawn.
                int idxPet = UnityEngine.Random.Range((int)BaseObject.ObjectType.Bubble_Pet1, (int)BaseObject.ObjectType.Bubble_Pet10 + 1);
                _addItems[i] = (BaseObject.ObjectType)idxPet;
              }
              InsertItem(_addItems[i], block, multFactorLevel);
            }
          }
        }
      } while (!isWarning && rectBlock.Top() < BBox.Top());
    } while (!isFinished && rectBlock.Bottom() < BBox.Bottom());


    // variable block should be inserted in much later time
    DecideMovableObjectRange(Children);

    // Movers were repositioned just above, so the bands are built after that step.
    Regenerate();

    // The section stays inactive after generation; Setup marks it as ready.
    Object.SetActive(false);
    AddStat(BaseObject.ObjectStat.Setup);

    // This indexes the last child, so at least one child must exist here.
    lastAlt = BBox.Top() - Children[Children.size - 1].Position.y;
    return lastAlt;
  }


  /// <summary>
  /// The setting's integer value becomes the damage given to every enemy inserted afterwards, or 1
  /// without the setting.
  /// </summary>
  private void CalcBasicEnemyDamage() {
    Protocol.MsgSetting msgSetting = GameDataManager.GetSetting("enemy_damage");
    _enemyDamage = (msgSetting == null ? 1f : msgSetting.v_int);
  }

  /// <summary>
  /// The block's own children go back to the pool first, then the block itself. Removing its slot
  /// shifts every later Children index down by one.
  /// </summary>
  private void RemoveBlockByIndex(int idx) {
    BaseObject bo = Children[idx];
    if (bo.Children.size > 0) {
      ReleaseChildren(bo.Children);
    }
    GameDataManager.instance.ReturnObject(bo);
    Children.RemoveAt(idx);
  }

  /// <summary>
  /// Moves rectBlock so its top lands maxLength - _gridSize below the section top. The last
  /// MapBlock in Children is removed when that move is less than one grid row or when the rectangle
  /// already sits above the target. Example: section top 20, rectangle top 17, maxLength 3.75,
  /// _gridSize 1.25 give deltaTop 3, maxTop 2.5 and deltaY 0.5 &lt; 1.25, so the block is removed
  /// and the rectangle rises to 17.5. A negative deltaY moves it down.
  /// </summary>
  private void GetSpecificBlockPosition(Rectanglef rectBlock, float maxLength) {
    int i;
    int idxTopBlock = -1;

    // remove top block
    for (i = Children.size - 1; i >= 0; i--) {
      if (Children[i].GetType() == typeof(MapBlock)) {
        idxTopBlock = i;
        break;
      }
    }

    float deltaTop = BBox.Top() - rectBlock.Top();
    float maxTop = maxLength - _gridSize;
    float deltaY = deltaTop - maxTop;

    if (deltaTop < maxTop || deltaY < _gridSize) {
      if (idxTopBlock > -1 && idxTopBlock < Children.size) {
        RemoveBlockByIndex(idxTopBlock);
      }
    }
    _tmpVec[0].Set(0f, deltaY, 0f);
    rectBlock.Translate(_tmpVec[0].Vec);
  }

  /// <summary>
  /// Builds a bonus section from a gold-section template, picked at random, or by stage difficulty
  /// weights when use_section_difficulty is on. It measures the template's footprint and then
  /// either stacks copies upward or places one centered copy. Returns the gap between the section
  /// top and the last child's top, or 0 when there is no Constants component or no template.
  /// </summary>
  public float OnGenerateBonus(Rectanglef rectClient, uint idxStage, float gridSize, float lastAlt, BaseObject.ObjectType typeInit = 0, BaseObject.ObjectType typeLast = 0) {
    lastAlt = 0f;
    if (_commonDef != null) {
      int i, j, k, z;
      float idxWidth, idxHeight;
      float rand, rowHeight, objW, objH, initX, initY;
      float jumpX, eps;
      Vector3f posPrev = _tmpVec[1];
      Rectanglef sectionRect = _tmpRect[1];

      Protocol.MsgSetting msgSetting = GameDataManager.GetSetting("bonus_section_length");
      Protocol.MsgSetting msgSetting1 = GameDataManager.GetSetting("jump_length_normal");
      Protocol.MsgSetting msgSetting2 = GameDataManager.GetSetting("use_section_difficulty");

      // A length from the setting is divided by _RUNNING_MULT; the config length is used as it is.
      float bonusSize = (msgSetting == null ? _commonDef.mapConfig._bonusSectionLength : msgSetting.v_int / Constants.GeneralConstants._RUNNING_MULT);
      jumpX = (msgSetting1 == null ? 4f : msgSetting1.v_float);
      eps = Constants.GeneralConstants._singleFloatEpsilonPico;

      _tmpVec[0].Set(0f, 0f, 0f);
      BBox.Set(_tmpVec[0].Vec, rectClient.Width(), bonusSize);
      Object.transform.parent = GameObject.Find("Root/Map").transform;
      Object.transform.localPosition = _tmpVec[0].Vec;
      Type = BaseObject.ObjectType.TerrainSection_Bonus;

      List<Protocol.MsgSectionLine> smgSectionLine = null;

      // The default pick is uniform over all gold sections. It is kept when the difficulty setting
      // is off.
      List<Protocol.MsgSection> goldSections = GameDataManager.instance.GetGoldSections();
      k = goldSections.Count;
      z = UnityEngine.Random.Range(0, k);
      smgSectionLine = goldSections[z].section;
      
      if (msgSetting2 != null && msgSetting2.v_bool) {
        // Decide Gold Section Type
        /*
         * Normal / Hard / Hell
         */
        float rateDifficulty = 0f, ctrlRand = 0f;
        Protocol.MsgStage msgStage = GameDataManager.instance.GetStageByIndex((int)idxStage);
        if (msgStage == null) {
          msgStage = GameDataManager.instance.GetLastStage();
        }
        List<Protocol.MsgSectionDifficulty> goldSectionDifficulty = GameDataManager.instance.GetGoldSectionDifficulty();
        Protocol.SectionDifficultyType typeDifficulty = Protocol.SectionDifficultyType.S_Gold_Normal;

        // The same cumulative roll as for block variants, over three rates. If none hits, Normal
        // stays.
        ctrlRand = UnityEngine.Random.Range(0f, 1f);
        for (i=0; i<3; i++) {
          switch (i) {
            case 0:   rateDifficulty = msgStage.rateGoldNormal; break;
            case 1:   rateDifficulty = msgStage.rateGoldHard; break;
            case 2:   rateDifficulty = msgStage.rateGoldHell; break;
          }

          if (ctrlRand < rateDifficulty) {
            switch (i) {
              case 0: break;
              case 1:   typeDifficulty = Protocol.SectionDifficultyType.S_Gold_Hard; break;
              case 2:   typeDifficulty = Protocol.SectionDifficultyType.S_Gold_Hell; break;
            }
            break;
          } else {
            ctrlRand -= rateDifficulty;
          }
        }

        // Draws a random index from the list for the chosen difficulty; an empty list leaves z
        // from the uniform pick. Normal indices address goldSections, the others
        // goldSectionDifficulty.
        List<int> idxGoldSections = GameDataManager.instance.GetGoldSectionDifficulty(typeDifficulty);
        k = UnityEngine.Random.Range(0, idxGoldSections.Count);
        if (k < idxGoldSections.Count) {
          z = idxGoldSections[k];
        }

        if (typeDifficulty == Protocol.SectionDifficultyType.S_Gold_Normal) {
          if (z < goldSections.Count) {
            smgSectionLine = goldSections[z].section;
          }
        } else {
          smgSectionLine = goldSectionDifficulty[z].section;
        }
      }

      // Footprint in cells: each non-empty digit expands sectionRect by the point (column + 1,
      // rows - row), so the first string is the top row.
      if (smgSectionLine != null && smgSectionLine.Count > 0) {
        j = smgSectionLine.Count;
        k = smgSectionLine[0].typeInteger.Length;
        for (i = 0; i < j; i++) {
          int idx = j - i;
          for (int l = 0; l < k; l++) {
            if ((int)System.Char.GetNumericValue(smgSectionLine[i].typeInteger[l]) > _INDEX_TYPE_EMPTY) {
              _tmpVec[0].Set(l + 1, idx, 0f);
              sectionRect.Expand(_tmpVec[0].Vec);
            }
          }
        }

        // The grid is fitted to the width the same way as in OnGenerateNormal.
        rand = rectClient.Width() / gridSize;
        _gridNum = (int)rand;
        _gridSize = rectClient.Width() / _gridNum;
        // Row spacing uses the unfitted gridSize: a gridSize of 1 puts rows 1.6 apart.
        rowHeight = gridSize * 8f / 5f;

        rand = bonusSize / rowHeight;
        j = (int)rand;
        objW = sectionRect.Width() * _gridSize;
        objH = sectionRect.Height() * rowHeight;
        // When free height exceeds one jump, copies are stacked. Each copy starts one row above
        // the last placed item, with a random x offset of up to the rounded horizontal slack in
        // grid widths. The loop stops at the top, or when a pass places nothing and posPrev
        // therefore does not rise.
        if (BBox.Height() - objH > jumpX) {
          posPrev.Set(0f, 0f, 0f);
          rand = (int)((BBox.Width() - objW) / _gridSize + 0.5f);
          posPrev.y = rowHeight / 2f + BBox.Bottom();
          do {
            float prevY = posPrev.y;
            initY = posPrev.y + rowHeight;
            initX = (_gridSize / 2f) + BBox.Left() + (UnityEngine.Random.Range(0, rand) * _gridSize);
            BuildTemplateItems(smgSectionLine, z, rowHeight, _gridSize, initY, initX, posPrev, typeInit, typeLast);
            if (posPrev.y <= prevY) {
              break;
            }
          } while (posPrev.y < BBox.Top());
        } else {
          // Otherwise one copy is centered vertically by half the slack in rounded rows, with a
          // random x offset within half the horizontal slack.
          idxHeight = (int)((BBox.Height() - objH) / 2f / rowHeight + 0.5f);
          if (idxHeight < eps) {
            idxHeight = 0;
          }
          
          initY = (_gridSize / 2f) + BBox.Bottom() + idxHeight * rowHeight;
          
          idxWidth = (int)((BBox.Width() - objW) / 2f / _gridSize + 0.5f);
          if (idxWidth < eps) {
            idxWidth = 0;
          }
          initX = (_gridSize / 2f) + BBox.Left() + (UnityEngine.Random.Range(0, idxWidth) * _gridSize);
          
          BuildTemplateItems(smgSectionLine, z, rowHeight, _gridSize, initY, initX, posPrev, typeInit, typeLast);
        }


        Object.SetActive(false);
        AddStat(BaseObject.ObjectStat.Setup);

        // Items are counted and the count flag raised before the bands are built.
        SetCountableItem();
        Regenerate();

        // Gap between the section top and the last child's top edge, handed on to the next
        // section.
        lastAlt = BBox.Top() - Children[Children.size - 1].BBox.Top();
      }
    }
    return lastAlt;
  }

  public void SetCountableItem() {
    _remainItemCount = GetCountableItemCount();
    AddStat((BaseObject.ObjectStat)TerrainStat.SetCountableItem);
  }
  /// <summary>
  /// Clears only the flag; the count keeps its value.
  /// </summary>
  public void ResetCountableItem() {
    RemoveStat((BaseObject.ObjectStat)TerrainStat.SetCountableItem);
  }
  public void DecreaseCountableItem() {
    _remainItemCount--;
    if (_remainItemCount < 0) {
      _remainItemCount = 0;
    }
  }
  /// <summary>
  /// Also true before SetCountableItem has run, because Reset sets the count to 0.
  /// </summary>
  public bool IsEmptyCountableItem() {
    return (_remainItemCount == 0);
  }
  /// <summary>
  /// Counts direct children whose type lies in the enum range Gem to PotionSmall inclusive;
  /// children of children are not counted.
  /// </summary>
  private int GetCountableItemCount() {
    int i, cnt = 0;
    for (i = 0; i < Children.size; i++) {
      if ((int)Children[i].Type >= (int)BaseObject.ObjectType.Gem &&
        (int)Children[i].Type <= (int)BaseObject.ObjectType.PotionSmall) {
        cnt++;
      }
    }
    return cnt;
  }

  /// <summary>
  /// Places a pooled block at the center of rectBlock and rewrites rectBlock to the block's
  /// rendered bounds, so the caller's next offset starts from the real block. A center outside the
  /// section is first shifted left by one section width: with width 10, a center at x 12 becomes 2.
  /// Returns null when the pool yields nothing.
  /// </summary>
  private MapBlock InsertBlock(BaseObject.ObjectType typeBlock, Rectanglef rectBlock, float scale) {
    if (!BBox.IsInside(rectBlock.Center())) {
      _tmpVec[0].Set(-BBox.Width(), 0f, 0f);
      rectBlock.Translate(_tmpVec[0].Vec);
    }

    _tmpVec[0].Vec = rectBlock.Center();

    MapBlock block = (MapBlock)(GameDataManager.instance.FetchObject(typeBlock));
    if (block != null) {
      block.Set(typeBlock, _tmpVec[0], scale, (BaseObject)this);
      Bounds objectBound = JellyBubble.Util.GetObjectBound(block.Object);
      rectBlock.Set(objectBound.min, objectBound.max);

      // A block that sticks out sideways is pushed flush to the nearer edge. With edges 0 and 10
      // and bounds 9 to 11, the center at 10 is nearer the right, delta is -1, and the bounds
      // become 8 to 10.
      if (!rectBlock.IsSubsetOf(BBox)) {
        float delta = 0f, posX = 0f, posDelta;
        posX = Mathf.Abs(rectBlock.Center().x - BBox.Left());
        posDelta = Mathf.Abs(BBox.Right() - rectBlock.Center().x);

        if (posX < posDelta) {
          delta = Mathf.Abs(BBox.Left() - rectBlock.Left());
        } else {
          delta = -Mathf.Abs(rectBlock.Right() - BBox.Right());
        }
        _tmpVec[0].Set(delta, 0f, 0f);
        rectBlock.Translate(_tmpVec[0].Vec);
        _tmpVec[0].Set(rectBlock.Center().x, rectBlock.Center().y, 0f);
        block.BBox.CopyOf(rectBlock);
        block.SetPosition(_tmpVec[0]);
      }
    }

    return block;
  }


  /// <summary>
  /// Puts an enemy on a block that has a free grid cell. The enemy sits on top of the block, half
  /// of each height above the block center. Only a spike moves to the chosen cell and marks it
  /// occupied; other enemies stay centered and leave the cells free. Cell x example: block width
  /// 3.75, grid 1.25 and cell 2 give 0.625 + 2.5 - 1.875 = 1.25 from the block center.
  /// </summary>
  private void InsertEnemy(BaseObject.ObjectType typeEnemy, BaseObject parent, float scale) {
    int idx;
    float ypos;
    Bounds bb = JellyBubble.Util.GetObjectBound(parent.Object);
    idx = (int)(bb.size.x / _gridSize);
    EnumerateAvailableIndex(ref _gridIndices, parent, idx);

    if (_gridIndices.size > 0) {
      MapEnemy enemy = (MapEnemy)(GameDataManager.instance.FetchObject(typeEnemy));
      if (enemy != null) {
        idx = UnityEngine.Random.Range(0, _gridIndices.size);
        
        Bounds enemyBound = JellyBubble.Util.GetObjectBound(enemy.Object);
        
        ypos = bb.size.y;
        float enemyHeight = enemyBound.size.y;
        _tmpVec[0].Set(0f, ypos / 2 + enemyHeight / 2, 0f);
        
        if (typeEnemy == BaseObject.ObjectType.EnemySpike) {
          _tmpVec[0].x = (_gridSize / 2f) + _gridIndices[idx] * _gridSize - bb.size.x / 2;
          MapBlock block = (MapBlock)(parent);
          block.OccupiedBitIndex |= (uint)(1 << _gridIndices[idx]);
        }

        enemy.AttackDamage = _enemyDamage;
        enemy.Set(typeEnemy, _tmpVec[0], scale, parent);
      }
    }
  }

  /// <summary>
  /// Same placement as InsertEnemy, except every item takes a cell and marks it, so later items on
  /// the block land in other cells. When all cells are taken, nothing is added.
  /// </summary>
  private void InsertItem(BaseObject.ObjectType typeItem, BaseObject parent, float scale) {
    int idx;
    Bounds bb = JellyBubble.Util.GetObjectBound(parent.Object);
    idx = (int)(bb.size.x / _gridSize);
    EnumerateAvailableIndex(ref _gridIndices, parent, idx);

    if (_gridIndices.size > 0) {
      MapItem item = (MapItem)(GameDataManager.instance.FetchObject(typeItem));
      if (item != null) {
        idx = UnityEngine.Random.Range(0, _gridIndices.size);

        Bounds itemBound = JellyBubble.Util.GetObjectBound(item.Object);

        float ypos = bb.size.y;
        float itemHeight = itemBound.size.y;
        _tmpVec[0].Set(0f, ypos / 2 + itemHeight / 2, 0f);
        _tmpVec[0].x = (_gridSize / 2f) + _gridIndices[idx] * _gridSize - bb.size.x / 2;
        MapBlock block = (MapBlock)(parent);
        block.OccupiedBitIndex |= (uint)(1 << _gridIndices[idx]);

        item.Set(typeItem, _tmpVec[0], scale, parent);

        // A jetpack's reward is its starting gauge: jetpack_meter_default divided by
        // _RUNNING_MULT, or 50 without the setting.
        if (typeItem == BaseObject.ObjectType.Jetpack) {
          float defGauge;
          Protocol.MsgSetting msgSetting = GameDataManager.GetSetting("jetpack_meter_default");
          defGauge = (msgSetting == null ? 50f : msgSetting.v_int / Constants.GeneralConstants._RUNNING_MULT);

          item.SetReward(defGauge);
        }
      }
    }
  }

  /// <summary>
  /// Fills _gridIndices with the cells 0 to gridNum - 1 whose bit is clear in the block's
  /// OccupiedBitIndex; bit i stands for cell i.
  /// </summary>
  private void EnumerateAvailableIndex(ref BetterList<int> gridIndices, BaseObject obj, int gridNum) {
    MapBlock block = (MapBlock)(obj);
    _gridIndices.Clear();
    if (block != null) {
      int i;
      uint bitIdx;
      for (i = 0; i < gridNum; i++) {
        bitIdx = (uint)(1 << i);
        if ((block.OccupiedBitIndex & bitIdx) == 0) {
          _gridIndices.Add(i);
        }
      }
    }
  }

  /// <summary>
  /// Runs after a normal section is filled, depth-first over the tree. Horizontal movers get a
  /// travel box two grid cells to each side, vertical movers get a box reaching toward their
  /// neighbours in Children order, and ghosts get a patrol width inside their block. Each then has
  /// its AI started.
  /// </summary>
  private void DecideMovableObjectRange(BetterList<BaseObject> children) {
    for (int i = 0; i < children.size; i++) {
      if (children[i].Children.size > 0) {
        DecideMovableObjectRange(children[i].Children);
      }

      if (children[i].Type == BaseObject.ObjectType.BlockHorizontal1 ||
        children[i].Type == BaseObject.ObjectType.BlockHorizontal2) {
        // MapBlock
        MapBlock block = (MapBlock)children[i];

        // The box spans the block plus two grid cells on either side of its local position. If it
        // leaves the section, it is pushed flush as in InsertBlock, and the block is recentered in
        // it.
        Rectanglef rectStanding = _tmpRect[0];
        Bounds bb1 = JellyBubble.Util.GetObjectBound(block.Object);
        rectStanding.Set(bb1.min, bb1.max);
        _tmpVec[0].Set(block.Object.transform.localPosition);
        _tmpVec[1].Set(_tmpVec[0].x + _gridSize * 2 + bb1.size.x / 2f, _tmpVec[0].y, _tmpVec[0].z);
        rectStanding.Expand(_tmpVec[1].Vec);
        _tmpVec[1].Set(_tmpVec[0].x - _gridSize * 2 - bb1.size.x / 2f, _tmpVec[0].y, _tmpVec[0].z);
        rectStanding.Expand(_tmpVec[1].Vec);

        if (!rectStanding.IsSubsetOf(BBox)) {
          float delta = 0f, posX = 0f, posDelta;
          posX = Mathf.Abs(rectStanding.Center().x - BBox.Left());
          posDelta = Mathf.Abs(BBox.Right() - rectStanding.Center().x);

          if (posX < posDelta) {
            delta = Mathf.Abs(BBox.Left() - rectStanding.Left());
          } else {
            delta = -Mathf.Abs(rectStanding.Right() - BBox.Right());
          }
          _tmpVec[0].Set(delta, 0f, 0f);
          rectStanding.Translate(_tmpVec[0].Vec);
          _tmpVec[0].Set(rectStanding.Center().x, rectStanding.Center().y, 0f);
          block.BBox.CopyOf(rectStanding);
          block.SetPosition(_tmpVec[0]);
        }
        block.MoveRange.Set(_gridSize * 2, 0f, 0f);
        block.StartAI();
      } else if (children[i].Type == BaseObject.ObjectType.BlockVertical1 ||
        children[i].Type == BaseObject.ObjectType.BlockVertical2) {
        int stat;
        float airiableJump, delta, absDelta, eps;
        MapBlock block = (MapBlock)children[i];

        Rectanglef rectStanding = _tmpRect[0];
        Bounds bb1 = JellyBubble.Util.GetObjectBound(block.Object);
        Protocol.MsgSetting msgSetting = GameDataManager.GetSetting("jump_length_normal");
        airiableJump = (msgSetting == null ? 4f : msgSetting.v_float);
        eps = Constants.GeneralConstants._singleFloatEpsilonPico;
        // Half a jump is the farthest the box may reach toward a neighbour.
        delta = airiableJump / 2f + eps;
        rectStanding.Set(bb1.min, bb1.max);
        _tmpVec[0].Set(block.Object.transform.position);

        // Bit 1 is set once the nearest earlier block in Children is found, and bit 2 for the
        // nearest later one. Indices wrap, with a negative index going to the last child. A
        // neighbour closer than delta in height extends the box to that neighbour's position; a
        // farther one extends it by delta only.
        stat = 0;
        for (int j = 1; j < children.size; j++) {
          for (int l = 1; l <= 2; l++) {
            if ((stat & l) != l) {
              int k = (l == 1 ? i - j : i + j);
              if (k < 0) {
                k = children.size - 1;
              }
              k = (k % children.size);
              if ((int)children[k].Type >= (int)BaseObject.ObjectType.BlockNormal1 &&
                (int)children[k].Type <= (int)BaseObject.ObjectType.BlockVertical2) {
                _tmpVec[1].Set(_tmpVec[0].Vec);
                absDelta = Mathf.Abs(l == 1 ? _tmpVec[0].y - children[k].Object.transform.localPosition.y : children[k].Object.transform.localPosition.y - _tmpVec[0].y);
                if (absDelta < delta) {
                  _tmpVec[1].Set(children[k].Object.transform.localPosition);
                } else {
                  _tmpVec[1].y = (l == 1 ? _tmpVec[1].y - delta : _tmpVec[1].y + delta);
                }
                rectStanding.Expand(_tmpVec[1].Vec);
                stat |= l;
              }
            }
          }
          if (stat == 3) {
            break;
          }
        }

        // Example: delta 2, and a block at y 10 spanning 9.7 to 10.3. The earlier block at y 7 is
        // 3 away, so the box reaches 8; the later block at 11.5 is within reach. The box runs from
        // 8 to 11.5, centered at 9.75, and the move range is 1.75 - 0.6 = 1.15.
        _tmpVec[0].Set(rectStanding.Center());
        block.BBox.CopyOf(rectStanding);
        block.SetPosition(_tmpVec[0]);
        block.MoveRange.Set(0f, rectStanding.Height()/2f - bb1.size.y, 0f);
        block.StartAI();
      } else if (children[i].Type == BaseObject.ObjectType.EnemyGhost) {
        // MapEnemy
        MapEnemy enemy = (MapEnemy)children[i];
        MapBlock block = (MapBlock)(enemy.Parent);
        Bounds bBlock = JellyBubble.Util.GetObjectBound(block.Object);
        Bounds bEnemy = JellyBubble.Util.GetObjectBound(enemy.Object);
        // This patrol half-width keeps the ghost's edges within the block's edges.
        enemy.MoveRange.x = bBlock.size.x / 2f - bEnemy.size.x / 2f;

        enemy.StartAI();
      }
    }
  }


  /// <summary>
  /// Places one copy of a template. Strings are read from last to first, so the last string lands
  /// on the bottom row at initRow, with columns col apart from initCol. Rows stop once posPrev
  /// comes within cellSize of the section top. posPrev follows every placed item, so the caller
  /// learns where the copy ended.
  /// </summary>
  private void BuildTemplateItems(List<Protocol.MsgSectionLine> section, int type, float row, float col, float initRow, float initCol, Vector3f posPrev, BaseObject.ObjectType typeInit, BaseObject.ObjectType typeLast) {
    int i, j, l, idxInteger, numBits;
    float scaleLevel, cellSize, maxJump, jumpUnit;
    uint gold;
    BaseObject.ObjectType typeItem = BaseObject.ObjectType.None;

    scaleLevel = _commonDef.mapConfig._commonScale;
    Protocol.MsgSetting msgSetting = GameDataManager.GetSetting("jump_length_normal");
    Protocol.MsgSetting msgSetting1 = GameDataManager.GetSetting("gold_ingame");
    maxJump = (msgSetting == null ? 4f : msgSetting.v_float);
    gold = (uint)(msgSetting1 == null ? 7 : msgSetting1.v_int);

    if (section != null && section.Count > 0) {
      j = section.Count;
      l = section[0].typeInteger.Length;
      // jumpUnit is found as in OnGenerateNormal: the largest multiple of _gridSize within the
      // jump length, bounded by the row count. Half of it serves as the top margin.
      jumpUnit = _gridSize;
      for (i=0; i<j; i++) {
        if (i * _gridSize > maxJump) {
          break;
        }
        jumpUnit = i * _gridSize;
      }

      cellSize = jumpUnit / 2f;

      for (i = 0; i < j; i++) {
        idxInteger = j - i - 1;

        if (posPrev.y + cellSize < BBox.Top()) {
          for (numBits = 0; numBits < l; numBits++) {
            typeItem = BaseObject.ObjectType.None;
            if ((int)System.Char.GetNumericValue(section[idxInteger].typeInteger[numBits]) > _INDEX_TYPE_EMPTY) {
              typeItem = GetPrefabByNumber((int)System.Char.GetNumericValue(section[idxInteger].typeInteger[numBits]));
              // A bubble digit yields None when every bubble flag is set, and such cells are
              // skipped.
              if (typeItem != 0) {
                MapItem item = (MapItem)(GameDataManager.instance.FetchObject(typeItem));
            if (item != null) {
              _tmpVec[0].Set(initCol + (col * numBits), initRow + (row * i), 0f);
              item.Set(typeItem, _tmpVec[0], scaleLevel, (BaseObject)this);
              posPrev.Vec = _tmpVec[0].Vec;

              // Gold pays the gold_ingame value, or 7 without it; small potions pay 1. Other items
              // get no reward here.
              switch (typeItem) {
              case BaseObject.ObjectType.Gold:
                item.SetReward(gold);
                break;
              case BaseObject.ObjectType.PotionSmall:
                item.SetReward(1f);
                break;
              }
            }
              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Splits the section into bands _SPATIAL_SET_SIZE high from the bottom, with the last band cut
  /// at the top: a height of 25 gives 0-10, 10-20 and 20-25. Each band lists the Children indices
  /// whose world position it contains. Bands past the needed count keep their old data. Indices go
  /// stale when Children changes, so this runs after each fill.
  /// </summary>
  public void Regenerate() {
    int i, j;
    float fy1, fy2;
    int division = (int)Mathf.Ceil(BBox.Height() / _SPATIAL_SET_SIZE);

    for (i = 0; i < division; i++) {
      if (i >= _spatialSets.size) {
        _spatialSets.Add(new SpatialSet());
      }
      _spatialSets[i].Indices.Clear();
      fy1 = BBox.Bottom() + (i * _SPATIAL_SET_SIZE);
      fy2 = BBox.Bottom() + ((i + 1) * _SPATIAL_SET_SIZE);
      if (fy2 > BBox.Top()) {
        fy2 = BBox.Top();
      }
      _spatialSets[i].BBox.Set(BBox.Left(), fy1, BBox.Right(), fy2);
      for (j = 0; j < Children.size; j++) {
        if (_spatialSets[i].BBox.IsInside(Children[j].Object.transform.position)) {
          _spatialSets[i].Indices.Add(j);
        }
      }
    }
  }

  /// <summary>
  /// Builds one row of a rainbow template across screenCols columns, mirrored when isInvert is set.
  /// Returns a bitmask with bit i set for each column whose digit is the warning code. Items are
  /// created inactive until SetupSemiboss.
  /// </summary>
  public int OnGenerateSemibossRow(int indexLine, int idxRow, int cntRows, int cntCols, int screenCols, int type, float col, bool isInvert) {
    int i,j, stat, val, l;
    uint gold;

    float scaleLevel, cellSize, potionSmall, initX, initY;
    BaseObject.ObjectType typeItem = BaseObject.ObjectType.None;

    scaleLevel = _commonDef.mapConfig._commonScale;

    _tmpVec[0].Set(0f, 0f, 0f);
    Object.transform.parent = GameObject.Find("Root/Map").transform;
    Object.transform.localPosition = _tmpVec[0].Vec;
    Type = BaseObject.ObjectType.TerrainSection_Semiboss;

    int aniStat = 0;
    List<Protocol.MsgSection> section = GameDataManager.instance.GetRainbowSection();

    if (type < section.Count && section[type].section.Count > 0) {
      cellSize = 1f;
      l = section[type].section[0].typeInteger.Length;
      _tmpVec[0].Set(0f, 0f, 0f);
      initX = (col / 2f) + BBox.Left();
      initY = (col / 2f) + BBox.Bottom();

      for (i = 0; i < screenCols; i++) {
        j = (isInvert ? screenCols - i - 1 : i);
        if (j < 0)
          j += screenCols;
        // With cellSize 1, stat is the column. The last screen column takes the template's last
        // digit; the template's last column is left empty when the widths differ, and columns past
        // the template get rainbow items. With 4 digits and 6 columns: columns 0 to 2 use digits 0
        // to 2, column 3 is empty, column 4 is rainbow, and column 5 uses digit 3.
        stat = (int)(j / cellSize);
        // The colour offset from RainbowRed cycles through 6 values across columns and lines.
        val = (indexLine + i) % l % 6;
        typeItem = BaseObject.ObjectType.None;
        j = -1;
        potionSmall = 0f;
        gold = 0;
        if (stat == screenCols - 1) {
          j = (int)System.Char.GetNumericValue(section[type].section[idxRow].typeInteger[l-1]);
        } else if (stat < l) {
          if (stat == l - 1 && l != screenCols) {
            j = 0;
          } else {
            j = (int)System.Char.GetNumericValue(section[type].section[idxRow].typeInteger[stat]);
          }
        } else if (stat >= l) {
          j = 5;
        }
        typeItem = GetPrefabByNumber(j);
        if (typeItem == BaseObject.ObjectType.RainbowRed) {
          typeItem = (BaseObject.ObjectType)((int)typeItem + val);
        } else if (typeItem == BaseObject.ObjectType.Gold) {
          Protocol.MsgSetting msgSetting = GameDataManager.GetSetting("gold_ingame");
          gold = (uint)(msgSetting == null ? 7 : msgSetting.v_int);
        } else if (typeItem == BaseObject.ObjectType.PotionSmall) {
          potionSmall = _commonDef.mapConfig._potionSmall;
        } else if (typeItem == BaseObject.ObjectType.EmptyJump) {
          typeItem = BaseObject.ObjectType.None;
        }

        if (j == _INDEX_TYPE_WARNING) {
          // i & 31 keeps the shift within the 32 bits of an int.
          aniStat |= (0x00000001 << (i & 0x0000001f));
        }

        if (typeItem != 0) {
          MapItem item = (MapItem)(GameDataManager.instance.FetchObject(typeItem));
          if (item != null) {
            // Gold gets its amount. Everything else gets potionSmall, which stays 0 unless the
            // cell is a small potion.
            if (gold != 0) {
              item.SetReward(gold);
            } else {
              item.SetReward(potionSmall);
            }
            // Rows stack upward col apart per line, so indexLine sets the height.
            _tmpVec[0].Set(initX + (col * i), initY + (col * indexLine), 0f);
            item.Set(typeItem, _tmpVec[0], scaleLevel, (BaseObject)this);
            item.Object.SetActive(false);
          }
        }
      }
    }

    return aniStat;
  }

  /// <summary>
  /// Shows every child built by OnGenerateSemibossRow and marks the section as ready.
  /// </summary>
  public void SetupSemiboss() {
    foreach (BaseObject bo in Children) {
      bo.Object.SetActive(true);
    }
    AddStat(BaseObject.ObjectStat.Setup);
  }

  /// <summary>
  /// Moves the section vertically only while it is active. The box, the transform (in world space),
  /// the bands and the boxes of children that are neither removed nor invisible all shift by the
  /// same amount, keeping them in line.
  /// </summary>
  public void TranslateAltitude(float moveAmount) {
    if (Object != null && Object.activeSelf) {
      _tmpVec[0].Set(0f, moveAmount, 0f);
      BBox.Translate(_tmpVec[0].Vec);
      Object.transform.Translate(_tmpVec[0].Vec, Space.World);

      int i;
      for (i = 0; i < SpatialSets.size; i++) {
        SpatialSets[i].BBox.Translate(_tmpVec[0].Vec);
      }

      for (i = 0; i < Children.size; i++) {
        BaseObject obj = Children[i];
        if (!obj.IsObjectStatOn(ObjectStat.Removed) && !obj.IsObjectStatOn(ObjectStat.Invisible)) {
          obj.BBox.Translate(_tmpVec[0].Vec);
        }
      }
    }
  }

  /// <summary>
  /// Replaces the section's contents with a gold grid, once per fever. The cell size is doubled and
  /// fitted to the width: width 10 and gridSize 1.5 give 3 columns 3.33 wide, and 6 rows in a
  /// height of 20. Old children go through RemoveObject rather than back to the pool.
  /// </summary>
  public void SetFever(float gridSize) {
    if (!IsObjectStatOn((BaseObject.ObjectStat)TerrainStat.SetFever) && _commonDef != null) {
      int i, j, cols, rows;
      float rate, rand, scale;
      float basePotionRate = 0f;
      uint gold;

      Protocol.MsgSetting msgSetting = GameDataManager.GetSetting("gold_ingame");
      gold = (uint)(msgSetting == null ? 7 : msgSetting.v_int);

      scale = _commonDef.mapConfig._commonScale;
      float scaleGold = _commonDef.mapConfig._goldScale;

      gridSize = gridSize * 2;

      rand = BBox.Width() / gridSize;
      cols = (int)rand;
      gridSize = BBox.Width() / cols;
      rand = (BBox.Height()) / gridSize;
      rows = (int)rand;

      rate = 0f;
      Vector3f pos = new Vector3f();
      RemoveChildren(Children);

      for (j = 0; j < rows; j++) {
        for (i = 0; i < cols; i++) {
          MapItem item = null;
          pos.Set(BBox.Min.x + (gridSize * i) + (gridSize / 2f), BBox.Min.y + (gridSize * j) + (gridSize / 2f), 0f);
          // Cell centers are made relative to the section center.
          pos = pos - BBox.Center();
          rand = UnityEngine.Random.Range(0f, 1f);
          if (rand < rate) {
            item = (MapItem)(GameDataManager.instance.FetchObject(BaseObject.ObjectType.PotionSmall));
            if (item != null) {
              item.Set(BaseObject.ObjectType.PotionSmall, pos, scale, (BaseObject)this);
              item.SetReward(1f);
              item.SetFever();
              rate = basePotionRate;
            }
          } else {
            item = (MapItem)(GameDataManager.instance.FetchObject(BaseObject.ObjectType.Gold));
            if (item != null) {
              item.Set(BaseObject.ObjectType.Gold, pos, scaleGold, (BaseObject)this);
              item.SetReward(gold);
              item.SetFever();
            }
          }
        }
      }
      AddStat((BaseObject.ObjectStat)TerrainStat.SetFever);
      Regenerate();
    }
  }

  /// <summary>
  /// Ends fever. Visible fever items are removed. Non-fever children flagged Removed, and children
  /// flagged Invisible, are shown again. The flag is then cleared.
  /// </summary>
  public void ResetFever() {
    if (IsObjectStatOn((BaseObject.ObjectStat)TerrainStat.SetFever)) {
      for (int i = 0; i < Children.size; i++) {
        if (Children[i] != null && Children[i].Object != null) {
          if (Children[i].IsObjectStatOn(ObjectStat.Fever) && !Children[i].IsObjectStatOn(ObjectStat.Removed) && !Children[i].IsObjectStatOn(ObjectStat.Invisible)) {
            MapItem item = (MapItem)Children[i];
            item.RemoveItem(true);
          } else if (!Children[i].IsObjectStatOn(ObjectStat.Fever) && Children[i].IsObjectStatOn(ObjectStat.Removed) || Children[i].IsObjectStatOn(ObjectStat.Invisible)) {
            Children[i].SetVisible(true);
          }
        }
      }

      RemoveStat((BaseObject.ObjectStat)TerrainStat.SetFever);
    }
  }

  /// <summary>
  /// Maps a template digit to an item type; digits without a code give None.
  /// </summary>
  private BaseObject.ObjectType GetPrefabByNumber(int indexType) {
    int i;
    BaseObject.ObjectType result = BaseObject.ObjectType.None;

    _itemBonusRate[0] = (_commonDef != null ? _commonDef.mapConfig._rateGold : 0.7f);
    _itemBonusRate[1] = (_commonDef != null ? _commonDef.mapConfig._rateBoost : 0.2f);
    _itemBonusRate[2] = (_commonDef != null ? _commonDef.mapConfig._ratePotion : 0.1f);

    if (indexType == _INDEX_TYPE_RAINBOW) {
      result = BaseObject.ObjectType.RainbowRed;
    } else if (indexType == _INDEX_TYPE_GOLD) {
      result = BaseObject.ObjectType.Gold;
    } else if (indexType == _INDEX_TYPE_BOOST) {
      result = BaseObject.ObjectType.Boost;
    } else if (indexType == _INDEX_TYPE_POTION) {
      result = BaseObject.ObjectType.PotionSmall;
    } else if (indexType == _INDEX_TYPE_BUBBLE) {
      int idx = 0;
      for (i = 0; i < 5; i++) {
        // Bubble user flags sit at 256 << 0 to 4. Bubbles whose flag is off are candidates, and
        // one is drawn at random as type 35 + index. With all five flags on, no item results.
        UserDataManager.UserStat userStat = (UserDataManager.UserStat)(256 << i);
        if (!UserDataManager.instance.IsStatOn(userStat)) {
          _idxAvailableBubbles[idx++] = i;
        }
      }
      result = BaseObject.ObjectType.None;
      if (idx > 0) {
        int idxRand = UnityEngine.Random.Range(0, idx);
        result = (BaseObject.ObjectType)(35 + _idxAvailableBubbles[idxRand]);
      }
    } else if (indexType == _INDEX_TYPE_EMPTY) {
      result = BaseObject.ObjectType.EmptyJump;
    } else if (indexType == _INDEX_TYPE_RANDOM) {
      // Cumulative roll over the gold, boost and potion weights, with types consecutive from 25.
      // Weights 0.7, 0.2, 0.1 and rand 0.8 yield 26. If rand passes every weight, None stays.
      float rand = UnityEngine.Random.Range(0f, 1f);
      for (i = 0; i < _itemBonusRate.Length; i++) {
        if (rand < _itemBonusRate[i]) {
          result = (BaseObject.ObjectType)(25 + i);
          break;
        } else {
          rand -= _itemBonusRate[i];
        }
      }
    } else if (indexType == _INDEX_TYPE_WARNING) {
      result = BaseObject.ObjectType.RainbowRed;
    }

    return result;
  }

  /// <summary>
  /// These range checks rely on each block family being consecutive in BaseObject.ObjectType.
  /// </summary>
  private bool IsNormalBlock(BaseObject.ObjectType type) {
    if ((int)type >= (int)BaseObject.ObjectType.BlockNormal1 &&
      (int)type <= (int)BaseObject.ObjectType.BlockNormal5) {
      return true;
    }
    return false;
  }
  private bool IsFragileBlock(BaseObject.ObjectType type) {
    if ((int)type >= (int)BaseObject.ObjectType.BlockFragile1 &&
      (int)type <= (int)BaseObject.ObjectType.BlockFragile3) {
      return true;
    }
    return false;
  }
  private bool IsMovableBlock(BaseObject.ObjectType type) {
    if ((int)type >= (int)BaseObject.ObjectType.BlockHorizontal1 &&
      (int)type <= (int)BaseObject.ObjectType.BlockVertical2) {
      return true;
    }
    return false;
  }
  private bool IsVertivalMovableBlock(BaseObject.ObjectType type) {
    if ((int)type >= (int)BaseObject.ObjectType.BlockVertical1 &&
      (int)type <= (int)BaseObject.ObjectType.BlockVertical2) {
      return true;
    }
    return false;
  }
  private bool IsHorizontalMovableBlock(BaseObject.ObjectType type) {
    if ((int)type >= (int)BaseObject.ObjectType.BlockHorizontal1 &&
      (int)type <= (int)BaseObject.ObjectType.BlockHorizontal2) {
      return true;
    }
    return false;
  }
  /// <summary>
  /// True for BlockNormal3 through BlockNormal5.
  /// </summary>
  private bool IsPossibleTobeEnemy(BaseObject.ObjectType type) {
    if ( (int)type > (int)BaseObject.ObjectType.BlockNormal2 &&
      (int)type <= (int)BaseObject.ObjectType.BlockNormal5) {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Rolls a block family and returns its first type; the caller adds the variant. With
  /// prohibitMovableBlock set, only the fragile rate is tested. A missed roll gives BlockNormal1.
  /// </summary>
  private BaseObject.ObjectType GetBlockType(Protocol.MsgStage stage, bool prohibitMovableBlock) {
    int i;
    BaseObject.ObjectType type;
    float rand, eps;
    float[] rate = {stage.rateFragile, stage.rateHorizontal, stage.rateVertical};

    eps = Constants.GeneralConstants._singleFloatEpsilonPico;
    type = BaseObject.ObjectType.BlockNormal1;
    rand = UnityEngine.Random.Range(0f, 1f);

    if (!prohibitMovableBlock) {
      for (i = 0; i < rate.Length; i++) {
        if (rate[i] > eps) {
          if (rand < rate[i]) {
            switch (i) {
            case 0:
              type = BaseObject.ObjectType.BlockFragile1;
              break;
            case 1:
              type = BaseObject.ObjectType.BlockHorizontal1;
              break;
            case 2:
              type = BaseObject.ObjectType.BlockVertical1;
              break;
            }
            break;
          } else {
            rand -= rate[i];
          }
        }
      }
    } else {
      if (rate[0] > eps) {
        if (rand < rate[0]) {
          type = BaseObject.ObjectType.BlockFragile1;
        }
      }
    }

    return type;
  }

  /// <summary>
  /// Calls RemoveObject over the whole tree depth-first, children before their parent; the lists
  /// keep their entries.
  /// </summary>
  private void RemoveChildren(BetterList<BaseObject> children) {
    for (int i = 0; i < children.size; i++) {
      if (children[i].Children.size > 0) {
        RemoveChildren(children[i].Children);
      }
      children[i].RemoveObject();
    }
  }

  /// <summary>
  /// Returns the whole tree to the pool depth-first without emptying the lists; callers remove the
  /// entries themselves.
  /// </summary>
  private void ReleaseChildren(BetterList<BaseObject> children) {
    for (int i = 0; i < children.size; i++) {
      if (children[i].Children.size > 0) {
        ReleaseChildren(children[i].Children);
      }
      GameDataManager.instance.ReturnObject(children[i]);
    }
  }
}
