/*
 * Keeps one static permission tree and produces per-role copies of it, with selection flags set
 * from a comma-separated code list. InitPermissionListMap2 must run first: it rebuilds the shared
 * PermList from a JSON object, and GetAllpermissionDic2 iterates that list, so calling
 * GetAllpermissionDic2 earlier fails on a null PermList. GetAllpermissionDic2 deep-copies the tree
 * and marks the listed codes. SetUserPer2 flattens the first tab of such a copy into a map from
 * code to selected state.
 */
using System;
using TELREBEX.Base.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TELREBEX.Base.Data;
using Newtonsoft.Json;
using Common.Utils;

namespace TELREBEX.Base.Utils
{
    /// <summary>
    /// 验证权限的类
    /// 设置权限的页面需要这边改
    /// </summary>
    public class PermissionListUtil
    {
        /// <summary>
        /// After initialisation with a non-null argument, this holds two tabs: the basis tab built
        /// from JSON and the fixed restrictive tab.
        /// </summary>
        private static ObservableCollection<Perm> PermList;

        private static Dictionary<string, ObservableCollection<Permission>> Data;

        /// <summary>
        /// 公共的权限只需要初始化一次即可
        /// </summary>
        /// <param name="o"></param>
        public static void InitPermissionListMap2(Object o)
        {
            // The list is replaced on every call, dropping whatever an earlier call built; a null
            // argument leaves it empty.
            PermList = new ObservableCollection<Perm>();
            if (o == null)
            {
                return;
            }
            var perm = new Perm();

            // The JSON is an object whose keys are group names and whose values are arrays of
            // permission objects. Each key becomes one PermChildren under the basis tab, and each
            // array element becomes one Permission with IsSelected cleared.
            Dictionary<string, Object> permSs = JsonConvert.DeserializeObject<Dictionary<string, Object>>(o.ToString());

            var ChildrenData = new ObservableCollection<PermChildren>();
            foreach (KeyValuePair<string, Object> kv in permSs)
            { 
                PermChildren subPerm = new PermChildren();
                ObservableCollection<Object> subs = JsonConvert.DeserializeObject<ObservableCollection<Object>>(kv.Value.ToString());

                ObservableCollection<Permission> subPermission = new ObservableCollection<Permission>();

                foreach (Object subperObj in subs)
                {
                    Permission subper = JsonConvert.DeserializeObject<Permission>(subperObj.ToString());
                    //避免同一个功能区域公用一个对象，点击选中的时候会其他一起选中
                    subper.IsSelected = false;
                    subPermission.Add(subper);
                }
                //所属分类就叫做应用with应用组件
                subPerm.Name = kv.Key;
                //权限列表
                subPerm.PermissionListData = subPermission;

                ChildrenData.Add(subPerm);
            }


            perm.ChildrenData = ChildrenData;
            perm.TabName = Language.Get("Lang.RolePermissionsSetting.Basis");

            PermList.Add(perm);

            // The restrictive tab has one unnamed group of five fixed codes. keywords and
            // keywordsCode are paired by index, so both arrays must keep the same length and
            // order.
            var restrictivePerm = new Perm();
            restrictivePerm.ChildrenData = new ObservableCollection<PermChildren>();

            var restrictivePChildren = new PermChildren();
            restrictivePChildren.PermissionListData = new ObservableCollection<Permission>();

            var keywords = new string[] { Language.Get("Lang.RolePermissionsSetting.Q_Order"), Language.Get("Lang.RolePermissionsSetting.Q_Client"), Language.Get("Lang.RolePermissionsSetting.No_RestrictedField"), Language.Get("Lang.RolePermissionsSetting.Q_TELREBEX") ,Language.Get("Lang.RolePermissionsSetting.Q_Overseas_warehouse") };
            var keywordsCode = new string[] { "Q_Order", "Q_Client", "No_RestrictedField", "Q_TELREBEX", "Q_Overseas_warehouse" };
            for (int i = 0; i < keywords.Length; i++)
            {
                Permission subper = new Permission();
                subper.Name = keywords[i].ToString();
                subper.Code = keywordsCode[i].ToString();

                //避免同一个功能区域公用一个对象，点击选中的时候会其他一起选中
                subper.IsSelected = false;
                restrictivePChildren.PermissionListData.Add(subper);
            }

            restrictivePerm.ChildrenData.Add(restrictivePChildren);
            restrictivePerm.TabName = Language.Get("Lang.RolePermissionsSetting.Restrictive");

            PermList.Add(restrictivePerm);
        }

        public static Dictionary<String, bool> SetUserPer2(String permission)
        {
            // For example, with basis codes A, B and C and permission "A,B", the result is {A:
            // true, B: true, C: false}.
            Dictionary<String, bool> isSelectPermissions = new Dictionary<string, bool>();

            //配置文件中的权限
            //初始化系统所有权限
            ObservableCollection<Perm> allPerms = GetAllpermissionDic2(permission);
            if (allPerms == null || allPerms.Count == 0)
            {
                return isSelectPermissions;
            }
            // Only the first tab is read: the return inside this loop ends the method after it, so
            // restrictive-tab codes never appear in the map.
            foreach (var perm in allPerms)
            {
                //权限对应的子集
                ObservableCollection<PermChildren> permChildrens = perm.ChildrenData;
                if (permChildrens == null || permChildrens.Count == 0)
                {
                    continue;
                }
                foreach (PermChildren permChildren in permChildrens)
                {
                    ObservableCollection<Permission> subPermissions = permChildren.PermissionListData;
                    if (subPermissions == null || subPermissions.Count == 0)
                    {
                        continue;
                    }
                    foreach (var subper in subPermissions)
                    {
                        try
                        {
                            // A duplicate or null code makes Add throw; the exception is
                            // swallowed, so the first occurrence of a code wins and a null code is
                            // skipped.
                            isSelectPermissions.Add(subper.Code, subper.IsSelected);
                        }
                        catch (Exception e)
                        {
                            var t = subper.Code + e.Message;
                        }

                    }
                }
                //权限详情只需要取一次，不能取两次。
                return isSelectPermissions;
            }
            return isSelectPermissions;
        }


        public static ObservableCollection<Perm> GetAllpermissionDic2(String permission)
        {
            // The copy is built from new Perm, PermChildren and Permission objects, so marking
            // selections on it never changes the shared PermList.
            ObservableCollection<Perm> _permList = new ObservableCollection<Perm>();
            foreach (var perm in PermList)
            {
                var _perm = new Perm();

                _perm.TabName = perm.TabName;

                ObservableCollection<PermChildren> _permChildrenList = new ObservableCollection<PermChildren>();

                ObservableCollection<PermChildren> permChildrens = perm.ChildrenData;
                // A tab with no groups is left out of the result, because the continue skips the
                // Add below.
                if (permChildrens == null || permChildrens.Count == 0)
                {
                    _perm.ChildrenData = _permChildrenList;
                    continue;
                }

                foreach (PermChildren permChildren in permChildrens)
                {
                    var _permChildren = new PermChildren();

                    _permChildren.Name = permChildren.Name;

                    var _permChildrenData = new ObservableCollection<Permission>();



                    ObservableCollection<Permission> subPermissions = permChildren.PermissionListData;
                    // A group with no permissions is still kept, with an empty list.
                    if (subPermissions == null || subPermissions.Count == 0)
                    {
                        _permChildren.PermissionListData = _permChildrenData;
                        _permChildrenList.Add(_permChildren);

                        continue;
                    }
                    foreach (var subper in subPermissions)
                    {
                        var _per = new Permission();

                        _per.IsSelected = subper.IsSelected;
                        _per.Code = subper.Code;
                        _per.Name = subper.Name;

                        _permChildrenData.Add(_per);
                    }
                    _permChildren.PermissionListData = _permChildrenData;
                    _permChildrenList.Add(_permChildren);
                }


                _perm.ChildrenData = _permChildrenList;



                _permList.Add(_perm);
            }

            // With no code list, the copies keep the IsSelected values from PermList, which
            // initialisation sets to false.
            if (string.IsNullOrEmpty(permission))
            {
                return _permList;
            }
            //系统中配置文件中的权限
            var permissions = permission.Split(',');

            //初始化系统所有权限
            foreach (var perm in _permList)
            {
                ObservableCollection<PermChildren> permChildrens = perm.ChildrenData;
                if (permChildrens == null || permChildrens.Count == 0)
                {
                    continue;
                }
                foreach (PermChildren permChildren in permChildrens)
                {
                    ObservableCollection<Permission> subPermissions = permChildren.PermissionListData;
                    if (subPermissions == null || subPermissions.Count == 0)
                    {
                        continue;
                    }
                    foreach (var subper in subPermissions)
                    {
                        var code = subper.Code;

                        // A permission with no code is always cleared.
                        if (string.IsNullOrEmpty(code))
                        {
                            subper.IsSelected = false;
                            continue;
                        }
                        // flag counts matching entries: a code listed at least once is selected,
                        // and a code not listed is cleared.
                        int flag = 0;
                        foreach (string per in permissions)
                        {
                            if (string.IsNullOrEmpty(per))
                            {
                                continue;
                            }
                            if (code.Equals(per))
                            {
                                flag++;
                                subper.IsSelected = true;
                                continue;
                            }
                        }

                        if (flag == 0)
                        {
                            subper.IsSelected = false;
                        }
                    }
                }
            }

            return _permList;
        }
    }
}
