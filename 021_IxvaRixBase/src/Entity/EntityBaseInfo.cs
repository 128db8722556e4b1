/*
 * Serializable base entity with an ID, a parent ID, a name and two ordering numbers: Index, a
 * 0-based position, and InnerIdentity, a 1-based sequence. Each instance hands out unique child
 * IDs through LastSubId. Static helpers keep a sibling list's ordering numbers consistent: the
 * GetNext methods pick the next value, UpdateIndexContinuous renumbers from scratch, and the
 * UpdateIndexOdrer overloads move one or several entities by an offset or next to a sibling while
 * shifting the entities in between. Every list and brother overload ends in the single-ID offset
 * move, and each WithoutId twin does the same work but leaves InnerIdentity untouched. The
 * serialization constructor reads back the same five named values that GetObjectData writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace IxvaRix.Base.Entity
{
    /// <summary>
    /// 基本的实体信息
    /// </summary>
    [Serializable]
    public class EntityBaseInfo
    {
        /// <summary>
        /// 默认的新建ID的计数
        /// </summary>
        public const Int32 DefaultNewIdentityIndex = 0xFFFE;

        /// <summary>
        /// Backing field for the virtual Name. The constructors and the serialization code write
        /// this field directly, so an override of the Name setter does not run there.
        /// </summary>
        private String _name;

        /// <summary>
        /// 最后子ID
        /// </summary>
        public UInt64 LastSubId;

        /// <summary>
        /// Default instance: zero IDs and ordering numbers, an empty name and no child issued.
        /// </summary>
        public EntityBaseInfo()
            : this(0, 0, String.Empty, 0, 0)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="parentId">父ID</param>
        /// <param name="name">名称</param>
        /// <param name="innerIdentity">顺序标识</param>
        /// <param name="index">索引</param>
        public EntityBaseInfo(UInt64 id, UInt64 parentId, String name, Int32 innerIdentity, Int32 index)
        {
            LastSubId = 0;
            Id = id;
            ParentId = parentId;
            _name = name;
            InnerIdentity = innerIdentity;
            Index = index;
        }

        /// <summary>
        /// Copy constructor. Unlike SetBase it also carries LastSubId over, so the copy continues
        /// the same child-ID sequence instead of restarting it.
        /// </summary>
        public EntityBaseInfo(EntityBaseInfo oldEntity)
        {
            Id = oldEntity.Id;
            ParentId = oldEntity.ParentId;
            _name = oldEntity.Name;
            LastSubId = oldEntity.LastSubId;
            InnerIdentity = oldEntity.InnerIdentity;
            Index = oldEntity.Index;

        }

        /// <summary>
        /// ID
        /// </summary>
        public UInt64 Id { get; set; }

        /// <summary>
        /// 父ID
        /// </summary>
        public UInt64 ParentId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public virtual String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// 顺序标识
        /// </summary>
        public Int32 InnerIdentity { get; set; }

        /// <summary>
        /// 新索引
        /// </summary>
        public Int32 Index { get; set; }

        /// <summary>
        /// 获取下一个的子的ID
        /// </summary>
        /// <param name="subSources">子集合</param>
        /// <returns>下一个的子的ID</returns>
        public virtual UInt64 GetNextSubIdentity<T>(List<T> subSources)
            where T : EntityBaseInfo
        {
            UInt64 identity;
            // When the sequence number of the last issued child reaches DefaultNewIdentityIndex,
            // the counter is reset to 0. The loop below then starts again from the first child ID,
            // and the Exists check skips any IDs still in use.
            if (IdentifyHelper.GetIdentitySn(LastSubId) == DefaultNewIdentityIndex)
            {
                LastSubId = 0;
            }
            do
            {
                // The first ID is derived from this entity's Id and later ones from the previous
                // child ID. LastSubId is updated on every pass, including IDs rejected as
                // duplicates, so the next call continues after the last one tried. The loop ends
                // only when an ID is not found in subSources.
                identity = LastSubId == 0 ? IdentifyHelper.GetNewChildIdentity(Id, 1) : IdentifyHelper.GetNextIdentity(LastSubId);
                LastSubId = identity;
            }
            while (subSources.Exists(r => r.Id == identity));
            return identity;
        }

        /// <summary>
        /// 获取下一个的顺序(用于新建Index)
        /// </summary>
        /// <param name="sources">集合</param>
        /// <param name="step">步长</param>
        /// <returns>下一个的索引</returns>
        public static Int32 GetNextIndex<T>(List<T> sources, Int32 step = 1)
            where T : EntityBaseInfo
        {
            // Index is 0-based, so an empty list yields 0; otherwise the result is the highest
            // Index plus step. For example, Indexes {0, 1, 4} with step 1 give 5, and gaps are not
            // filled.
            Int32 index = 0;
            if (sources.Count > 0)
            {
                index = sources.Max(r => r.Index);
                index += step;
            }

            return index;
        }

        /// <summary>
        /// 获取下一个的顺序(用于新建InnerIdentity)
        /// </summary>
        /// <param name="sources">集合</param>
        /// <param name="step">步长</param>
        /// <returns>下一个的索引</returns>
        public static Int32 GetNextInnerIdentity<T>(List<T> sources, Int32 step = 1)
            where T : EntityBaseInfo
        {
            // InnerIdentity is 1-based, so an empty list yields 1; otherwise the highest value
            // plus step, e.g. {1, 2, 3} gives 4.
            Int32 index = 1;
            if (sources.Count > 0)
            {
                index = sources.Max(r => r.InnerIdentity);
                index += step;
            }

            return index;
        }

        /// <summary>
        /// 更新索引
        /// </summary>
        /// <param name="sources">集合</param>
        public static void UpdateIndexContinuous<T>(ref List<T> sources)
            where T : EntityBaseInfo
        {
            // The sorted copy holds the same element objects, so renumbering them changes the
            // entities in the caller's list while the list's own order stays as is. OrderBy is
            // stable, so equal Index values keep their list order.
            var orderedSources = sources.OrderBy(r => r.Index).ToList();
            for (var i = 0; i < orderedSources.Count; i++)
            {
                // Example: Indexes {5, 2, 9} become {1, 0, 2} and InnerIdentity becomes {2, 1, 3},
                // so Index runs 0..n-1 and InnerIdentity is always Index + 1.
                orderedSources[i].Index = i;
                orderedSources[i].InnerIdentity = i + 1;
            }
        }

            /// <summary>
        /// 更新索引
        /// </summary>
        /// <param name="sources">集合</param>
        public static void UpdateIndexContinuousWithoutId<T>(ref List<T> sources)
            where T : EntityBaseInfo
        {
            // Same renumbering as UpdateIndexContinuous, but only Index is rewritten;
            // InnerIdentity keeps whatever value it had.
            var orderedSources = sources.OrderBy(r => r.Index).ToList();
            for (var i = 0; i < orderedSources.Count; i++)
            {
                orderedSources[i].Index = i;
            }
        }

        /// <summary>
        /// 更新索引
        /// </summary>
        /// <param name="sources">集合</param>
        /// <param name="id">一个ID</param>
        /// <param name="offset">偏移量</param>
        public static void UpdateIndexOdrer<T>(ref List<T> sources, ulong id, Int32 offset)
            where T : EntityBaseInfo
        {
            // A zero offset, a null or empty list, or ID 0 leaves every entity unchanged.
            if (offset == 0
                || sources == null
                || sources.Count == 0
                || id == 0)
            {
                return;
            }

            // Single throws if no entity or more than one entity has this ID, before any index is
            // changed.
            var source = (EntityBaseInfo)sources.Single(r => r.Id == id);
            foreach (var r in sources)
            {
                // Moving toward the front: entities from source.Index + offset up to just before
                // source.Index shift back by one. Example with Indexes 0..4, the source at 3 and
                // offset -2: Indexes 1 and 2 become 2 and 3, and the source then lands at 1.
                if (offset < 0)
                {
                    if (r.Index >= source.Index
                        || r.Index < (source.Index + offset))
                    {
                        continue;
                    }

                    r.Index++;
                    r.InnerIdentity++;
                }
                else
                {
                    // Moving toward the back: entities after the source up to source.Index +
                    // offset shift forward by one. Example with the source at 1 and offset 2:
                    // Indexes 2 and 3 become 1 and 2, and the source lands at 3.
                    if (r.Index <= source.Index
                        || r.Index > (source.Index + offset))
                    {
                        continue;
                    }

                    r.Index--;
                    r.InnerIdentity--;
                }
            }

            // The source is moved last because the range tests above compare against its original
            // Index; updating it first would change which siblings shift.
            source.Index += offset;
            source.InnerIdentity += offset;

            // An offset that reaches past the front is clamped to Index 0 and InnerIdentity 1.
            if (source.Index < 0)
            {
                source.Index = 0;
                source.InnerIdentity = 1;
            }
        }

        /// <summary>
        /// 更新索引
        /// </summary>
        /// <param name="sources">集合</param>
        /// <param name="id">一个ID</param>
        /// <param name="offset">偏移量</param>
        public static void UpdateIndexOdrerWithoutId<T>(ref List<T> sources, ulong id, Int32 offset)
            where T : EntityBaseInfo
        {
            if (offset == 0
                || sources == null
                || sources.Count == 0
                || id == 0)
            {
                return;
            }

            // Same move as the ID-keeping overload, except InnerIdentity is never touched, neither
            // here nor in the clamp below.
            var source = (EntityBaseInfo)sources.Single(r => r.Id == id);
            foreach (var r in sources)
            {
                if (offset < 0)
                {
                    if (r.Index >= source.Index
                        || r.Index < (source.Index + offset))
                    {
                        continue;
                    }

                    r.Index++;
                }
                else
                {
                    if (r.Index <= source.Index
                        || r.Index > (source.Index + offset))
                    {
                        continue;
                    }

                    r.Index--;
                }
            }

            source.Index += offset;

            if (source.Index < 0)
            {
                source.Index = 0;
            }
        }

        /// <summary>
        /// 更新索引
        /// </summary>
        /// <param name="sources">集合</param>
        /// <param name="ids">一组ID</param>
        /// <param name="offset">偏移量</param>
        public static void UpdateIndexOdrer<T>(ref List<T> sources, List<ulong> ids, Int32 offset)
            where T : EntityBaseInfo
        {
            if (offset == 0
                || sources == null
                || sources.Count == 0
                || ids == null
                || ids.Count == 0)
            {
                return;
            }

            // All IDs are resolved first, so a missing or duplicated ID throws before any entity
            // has moved.
            var orderedLists = new List<EntityBaseInfo>();
            foreach (var id in ids)
            {
                orderedLists.Add((EntityBaseInfo)sources.Single(r => r.Id == id));
            }

            // For a positive offset the entity with the highest Index moves first, and for a
            // negative offset the lowest, so the selected entities keep their relative order.
            // Example: a at 1, b at 2 and c at 3 with offset +1 end as c at 1, a at 2 and b at 3.
            // Moving a first would put b at 1, and moving b next would put a back at 1, leaving
            // both where they started.
            var orderedSources = offset > 0
                                    ? orderedLists.OrderByDescending(r => r.Index).ToList()
                                    : orderedLists.OrderBy(r => r.Index).ToList();

            foreach (var r in orderedSources)
            {
                UpdateIndexOdrer(ref sources, r.Id, offset);
            }
        }

        /// <summary>
        /// 更新索引
        /// </summary>
        /// <param name="sources">集合</param>
        /// <param name="ids">一组ID</param>
        /// <param name="offset">偏移量</param>
        public static void UpdateIndexOdrerWithoutId<T>(ref List<T> sources, List<ulong> ids, Int32 offset)
            where T : EntityBaseInfo
        {
            if (offset == 0
                || sources == null
                || sources.Count == 0
                || ids == null
                || ids.Count == 0)
            {
                return;
            }

            // Same resolution and move order as the ID-keeping list overload; each move leaves
            // InnerIdentity unchanged.
            var orderedLists = new List<EntityBaseInfo>();
            foreach (var id in ids)
            {
                orderedLists.Add((EntityBaseInfo)sources.Single(r => r.Id == id));
            }

            var orderedSources = offset > 0
                                    ? orderedLists.OrderByDescending(r => r.Index).ToList()
                                    : orderedLists.OrderBy(r => r.Index).ToList();

            foreach (var r in orderedSources)
            {
                UpdateIndexOdrerWithoutId(ref sources, r.Id, offset);
            }
        }

        /// <summary>
        /// 更新索引
        /// </summary>
        /// <param name="id">一个ID</param>
        /// <param name="sources">集合</param>
        /// <param name="brotherId">兄弟节点ID</param>
        /// <param name="isInsert">True：插入 False：交换</param>
        public static void UpdateIndexOdrer<T>(ref List<T> sources, ulong id, ulong brotherId, Boolean isInsert)
            where T : EntityBaseInfo
        {
            if (id == 0
                || sources == null
                || sources.Count == 0
                || brotherId == 0)
            {
                return;
            }

            // Both lookups throw unless each ID matches exactly one entity.
            var source = (EntityBaseInfo)sources.Single(r => r.Id == id);
            var brother = (EntityBaseInfo)sources.Single(r => r.Id == brotherId);

            // The offset is the distance to the brother, adjusted so that with isInsert the entity
            // ends directly before the brother and without it directly after. Example with the
            // source at 1 and the brother at 4: with isInsert the offset is 2, the source lands at
            // 3 and the brother stays at 4; without it the offset is 3, the source lands at 4 and
            // the brother shifts to 3.
            var offset = brother.Index - source.Index;
            if (isInsert
                && offset > 0)
            {
                offset--;
            }

            if (!isInsert
                && offset < 0)
            {
                // Brother in front, e.g. the source at 4 and the brother at 1: without isInsert
                // the offset -3 becomes -2, so the source lands at 2 right after the brother; with
                // isInsert the source takes 1 and the brother shifts to 2.
                offset++;
            }

            // An adjusted offset of 0 makes this a no-op, as when the entity already sits right
            // before the brother on insert, or when id equals brotherId.
            UpdateIndexOdrer(ref sources, id, offset);
        }

        /// <summary>
        /// 更新索引
        /// </summary>
        /// <param name="id">一个ID</param>
        /// <param name="sources">集合</param>
        /// <param name="brotherId">兄弟节点ID</param>
        /// <param name="isInsert">True：插入 False：交换</param>
        public static void UpdateIndexOdrerWithoutId<T>(ref List<T> sources, ulong id, ulong brotherId, Boolean isInsert)
            where T : EntityBaseInfo
        {
            if (id == 0
                || sources == null
                || sources.Count == 0
                || brotherId == 0)
            {
                return;
            }

            var source = (EntityBaseInfo)sources.Single(r => r.Id == id);
            var brother = (EntityBaseInfo)sources.Single(r => r.Id == brotherId);

            // Same offset rules as the ID-keeping brother overload; only Index is changed.
            var offset = brother.Index - source.Index;
            if (isInsert
                && offset > 0)
            {
                offset--;
            }

            if (!isInsert
                && offset < 0)
            {
                offset++;
            }

            UpdateIndexOdrerWithoutId(ref sources, id, offset);
        }

        /// <summary>
        /// 更新索引
        /// 注意区分offset是1和-1
        /// </summary>
        /// <param name="sources">集合</param>
        /// <param name="ids">一组ID</param>
        /// <param name="brotherId">兄弟节点ID</param>
        /// <param name="isInsert">True：插入 False：交换</param>
        public static void UpdateIndexOdrer<T>(ref List<T> sources, List<ulong> ids, ulong brotherId, Boolean isInsert)
            where T : EntityBaseInfo
        {
            if (brotherId == 0
                || sources == null
                || sources.Count == 0
                || ids == null
                || ids.Count == 0)
            {
                return;
            }

            // With isInsert every ID is placed before the original brother, so each later ID lands
            // between the earlier ones and the brother. Without it, each ID is placed after the
            // one just moved. Either way the IDs end up in list order: IDs [a, b] with brother c
            // give a, b, c with isInsert and c, a, b without.
            var lastId = brotherId;
            foreach (var id in ids)
            {
                UpdateIndexOdrer(ref sources, id, lastId, isInsert);
                if (!isInsert)
                {
                    lastId = id;
                }
            }
        }

        /// <summary>
        /// 更新索引
        /// 注意区分offset是1和-1
        /// </summary>
        /// <param name="sources">集合</param>
        /// <param name="ids">一组ID</param>
        /// <param name="brotherId">兄弟节点ID</param>
        /// <param name="isInsert">True：插入 False：交换</param>
        public static void UpdateIndexOdrerWithoutId<T>(ref List<T> sources, List<ulong> ids, ulong brotherId, Boolean isInsert)
            where T : EntityBaseInfo
        {
            if (brotherId == 0
                || sources == null
                || sources.Count == 0
                || ids == null
                || ids.Count == 0)
            {
                return;
            }

            // Same chaining as the ID-keeping overload, with only Index rewritten.
            var lastId = brotherId;
            foreach (var id in ids)
            {
                UpdateIndexOdrerWithoutId(ref sources, id, lastId, isInsert);
                if (!isInsert)
                {
                    lastId = id;
                }
            }
        }

        /// <summary>
        /// 基类转换
        /// </summary>
        /// <param name="entity">对象</param>
        protected virtual void SetBase(EntityBaseInfo entity)
        {
            // Copies the five base values from another entity but, unlike the copy constructor,
            // not LastSubId. Name is set through the virtual property, so an override of its
            // setter runs.
            Id = entity.Id;
            ParentId = entity.ParentId;
            Name = entity.Name;
            InnerIdentity = entity.InnerIdentity;
            Index = entity.Index;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="info">对象属性集合</param>
        /// <param name="context">对象上下文</param>
        protected EntityBaseInfo(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Key names and types must match those written by GetObjectData, and LastSubId is not
            // among them. A missing key makes GetValue throw.
            Id = (ulong)info.GetValue("Id", typeof(ulong));
            _name = (String)info.GetValue("_name", typeof(String));
            ParentId = (ulong)info.GetValue("ParentId", typeof(ulong));
            InnerIdentity = (Int32)info.GetValue("InnerIdentity", typeof(Int32));
            Index = (Int32)info.GetValue("Index", typeof(Int32));
        }

        /// <summary>
        /// 获取对象属性集合
        /// </summary>
        /// <param name="info">对象属性集合</param>
        /// <param name="context">对象上下文</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Writes the five values under the names the serialization constructor reads back; the
            // name is taken from the field, not through Name.
            info.AddValue("Id", Id);
            info.AddValue("_name", _name);
            info.AddValue("ParentId", ParentId);
            info.AddValue("InnerIdentity", InnerIdentity);
            info.AddValue("Index", Index);
        }
    }
}
