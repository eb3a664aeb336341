/*
 * Holds a tree of nodes with an ID, type, state, name, description, object flag, binary data and a
 * child list, and supports lookup, add, remove and two file formats. Each node guards its own
 * child list with a private lock, and recursive calls take each child's lock while the parent's
 * lock is held. The text format writes one line per field, then the child count, then each child
 * the same way, depth first, and leaves Data out. The binary format also writes Data, using
 * GBufferWriter and GBufferReader.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WelleRia
{
    /// <summary>
    /// Древовидная модель данных
    /// </summary>
    public class TreeItem
    {
        /// <summary>
        /// Идентификатор объекта
        /// </summary>
        public long ID;     // ID объекта
        /// <summary>
        /// Тип объекта
        /// </summary>
        public int Type;
        /// <summary>
        /// Состояние объекта
        /// </summary>
        public int State;   // Состояние объекта
        /// <summary>
        /// Является ли объектом или группой
        /// </summary>
        public bool IsObject;// Объект или группа
        /// <summary>
        /// Имя объекта
        /// </summary>
        public string Name; // Имя объекта
        /// <summary>
        /// Описание
        /// </summary>
        public string Info; // Описание
        /// <summary>
        /// Двоичные данные
        /// </summary>
        public byte[] Data; // Двоичные данные
        /// <summary>
        /// Дочерние объекты
        /// </summary>
        public List<TreeItem> Items;// Дочерние объекты
        public override string ToString()
        {
            return Name;
        }
        /// <summary>
        /// Получить объект по идентификатору
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TreeItem GetItemByID(long id)
        {
            // The search runs depth first in list order and checks only descendants, never this
            // node's own ID. The first match wins, so a root with ID 1 returns null for 1 unless
            // some descendant also has ID 1.
            lock (locker)
            {
                if (Items != null)
                {
                    foreach (TreeItem i in Items)
                    {
                        if (i.ID == id) return i;
                        TreeItem n = i.GetItemByID(id);
                        if (n != null) return n;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Количество дочерних элементов
        /// </summary>
        public int Count
        {
            get
            {
                // Count is read without the lock, and a null list, which Remove leaves once the
                // last child is gone, counts as zero.
                if (Items != null)
                {
                    return Items.Count;
                }
                else return 0;
            }
        }
        /// <summary>
        /// Добавить дочерни объект
        /// </summary>
        /// <param name="item"></param>
        public void Add(TreeItem item)
        {
            lock (locker)
            {
                // The first child creates the list. A later child whose ID is already present
                // replaces that entry in place and keeps its position, so children added through
                // this method have distinct IDs.
                if (Items == null)
                {
                    Items = new List<TreeItem>();
                    Items.Add(item);
                }
                else
                {
                    bool d = false;
                    for (int i = 0; i < Items.Count; i++)
                    {
                        if (Items[i].ID == item.ID)
                        {
                            Items[i] = item;
                            d = true;
                            break;
                        }
                    }
                    if (!d)
                    {
                        Items.Add(item);
                    }
                }
            }
        }
        /// <summary>
        /// Удалить дочерний объект
        /// </summary>
        /// <param name="item"></param>
        public void Remove(TreeItem item)
        {
            lock (locker)
            {
                if (Items != null)
                {
                    // List.Remove uses default equality, which here is reference identity, and
                    // drops only the first occurrence. An emptied list is set back to null so that
                    // Count and both serializers see no children.
                    Items.Remove(item);
                    if (Items.Count == 0) Items = null;
                }
            }
        }
        /// <summary>
        /// Сохранить строковое представление дерева объектов 
        /// </summary>
        /// <param name="fName">Файл</param>
        public void SaveStr(string fName)
        {
            var sb = new System.Text.StringBuilder();
            SerializeStr(sb);
            File.WriteAllText(fName, sb.ToString(), System.Text.Encoding.UTF8);
        }
        public void SerializeStr(System.Text.StringBuilder sb)
        {
            // The ID is written as hex without padding and read back with AllowHexSpecifier. For
            // example, 255 becomes FF, and -1 becomes sixteen Fs, which parse back to -1.
            sb.AppendLine(ID.ToString("X"));
            sb.AppendLine(Type.ToString());
            sb.AppendLine(State.ToString());
            sb.AppendLine(Name);
            sb.AppendLine(Info);
            sb.AppendLine(IsObject.ToString());
            // The count line tells DeserializeStr how many child records follow this node's
            // fields.
            sb.AppendLine(Count.ToString());
            lock (locker)
            {
                if (Items != null)
                {
                    foreach (TreeItem n in Items)
                    {
                        n.SerializeStr(sb);
                    }
                }
            }
        }
        /// <summary>
        /// Загрузить строковое представление дерева объектов
        /// </summary>
        /// <param name="fName">Файл</param>
        public void LoadStr(string fName)
        {
            // A missing file is ignored and leaves this node unchanged.
            if (File.Exists(fName))
            {
                var sb = new StringReader(File.ReadAllText(fName, System.Text.Encoding.UTF8));
                DeserializeStr(sb);
            }
        }
        public void DeserializeStr(StringReader sr)
        {
            // Fields are read in the order SerializeStr writes them. A failed parse or a null line
            // at the end of the text leaves the number at 0 or the flag false, and Name or Info
            // null.
            long.TryParse(sr.ReadLine(), System.Globalization.NumberStyles.AllowHexSpecifier, null, out ID);
            int.TryParse(sr.ReadLine(), out Type);
            int.TryParse(sr.ReadLine(), out State);
            Name = sr.ReadLine();
            Info = sr.ReadLine();
            bool.TryParse(sr.ReadLine(), out IsObject);
            int count;
            int.TryParse(sr.ReadLine(), out count);
            lock (locker)
            {
                // A positive count replaces any existing children with a fresh list, and a count
                // of 0 keeps the current children. Data is never read here and keeps its old
                // value.
                if (count > 0) Items = new List<TreeItem>();
                for (int i = 0; i < count; i++)
                {
                    var item = new TreeItem();
                    item.DeserializeStr(sr);
                    Items.Add(item);
                }
            }
        }
        /// <summary>
        /// Сохранить бинарное представление дерева объектов
        /// </summary>
        /// <param name="fName">Файл</param>
        public void Save(string fName)
        {
            using (var bw = new GBufferWriter())
            {
                Serialize(bw);
                File.WriteAllBytes(fName, bw.ToArray());
            }
        }
        /// <summary>
        /// Загрузить бинарное представление дерева объектов
        /// </summary>
        /// <param name="fName">Файл</param>
        public void Load(string fName)
        {
            // A missing file is ignored and leaves this node unchanged.
            if (File.Exists(fName))
            {
                using (GBufferReader gb = new GBufferReader(File.ReadAllBytes(fName), 0))
                {
                    Deserialize(gb);
                }
            }
        }
        /// <summary>
        /// Сериализовать
        /// </summary>
        /// <param name="bw"></param>
        public void Serialize(GBufferWriter bw)
        {
            // The field order must match Deserialize exactly, and unlike the text format, Data is
            // included.
            bw.Write(ID);
            bw.Write(Type);
            bw.Write(State);
            bw.Write(Name);
            bw.Write(Info);
            bw.Write(IsObject);
            bw.Write(Data);
            bw.Write(Count);
            lock (locker)
            {
                if (Items != null)
                {
                    foreach (TreeItem i in Items)
                    {
                        i.Serialize(bw);
                    }
                }
            }
        }
        /// <summary>
        /// Десериализовать
        /// </summary>
        /// <param name="br"></param>
        public void Deserialize(GBufferReader br)
        {
            ID = br.ReadInt64();
            Type = br.ReadInt32();
            State = br.ReadInt32();
            Name = br.ReadString();
            Info = br.ReadString();
            IsObject = br.ReadBoolean();
            Data = br.ReadBytes();

            // Children go through Add instead of straight into the list, so they merge with
            // existing children. A loaded child replaces one with the same ID, and duplicate IDs
            // in the stream collapse to the last one at the first one's position.
            int c = br.ReadInt32();
            for (int i = 0; i < c; i++)
            {
                var t = new TreeItem();
                t.Deserialize(br);
                Add(t);
            }
        }

        /// <summary>
        /// This lock is per node and guards only this node's Items list.
        /// </summary>
        private object locker = new object();
    }
}
