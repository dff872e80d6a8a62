/*
 * Exercises three areas through their public behaviour: a job list that runs its jobs in order and
 * records each job's status and the list's progress, menu attributes found by reflection and
 * turned into a name tree and into sorted, grouped menu items, and helpers that hash a file and
 * copy XML elements onto user properties. The menu test relies on MenuFixture's static methods
 * being found by HomeMenuAttribute.ListAll, and on its shared Called list being cleared before a
 * menu entry is invoked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using QualaDex;
using QualaDex.Attributes;
using QualaDex.Core;
using QualaDex.Jobs;
using QualaDex.Menu;
using Xunit;

public class JobListTests
{
    [Fact]
    public void RunsJobsInOrderPastAFailureToTheEnd()
    {
        // Failing jobs throw before they add anything, so only "one" and "three" should appear
        // here.
        var ran = new List<string>();
        var jobs = new ApplicationJobs("start");
        jobs.Add("one", () => ran.Add("one"));
        var failing = jobs.Add("two", () => throw new InvalidOperationException());
        var refused = jobs.Add("refused", () => throw new QualaDex.Exceptions.JobProcessingException(null));
        var last = jobs.Add("three", () => ran.Add("three"));
        // Prepare is called before Processing, and the test keeps that order.
        jobs.Prepare();
        jobs.Processing();
        Assert.Equal(new[] { "one", "three" }, ran);
        Assert.Equal(JobStatus.Failure, failing.Status);
        // The framework's own exception fails its job too.
        Assert.Equal(JobStatus.Failure, refused.Status);
        Assert.Equal(JobStatus.Successed, last.Status);
        // Progress still reaches 1 and the list reports Successed although two of its four jobs
        // failed, so a failing job neither stops nor fails the list.
        Assert.Equal(1f, jobs.Progress);
        Assert.Equal(JobStatus.Successed, jobs.Status);
        Assert.Equal("start", jobs.JobName);
    }

    [Fact]
    public void SkipCompletesProgressButCancelKeepsIt()
    {
        // Skip and Canceled are called without running the job: a skipped job counts as done
        // (progress 1), while a cancelled one stays at 0.
        var skipped = new JobList().Add(() => { });
        skipped.Skip();
        Assert.Equal((JobStatus.Skipped, 1f), (skipped.Status, skipped.Progress));
        var cancelled = new JobList().Add(() => { });
        cancelled.Canceled();
        Assert.Equal((JobStatus.Cancel, 0f), (cancelled.Status, cancelled.Progress));
    }
}

public static class MenuFixture
{
    /// <summary>
    /// All three fixture methods write to this shared list, so a test clears it before invoking an
    /// entry.
    /// </summary>
    public static readonly List<string> Called = new List<string>();
    [HomeMenu(path = "File/Open", trigger = MenuKey.O, SortIndex = 10)] public static void Open() => Called.Add("open");
    [HomeMenu(path = "File/Save", SortIndex = 5)] public static void Save() => Called.Add("save");
    [HomeMenu(path = "Help/About", SortIndex = 2000)] public static void About() => Called.Add("about");
}

public class HomeMenuTests
{
    [Fact]
    public void ListAllCollectsSortsAndBuildsTheTree()
    {
        // ListAll returns attributes from all loaded code, so this filter keeps only the fixture's
        // three entries.
        var found = HomeMenuAttribute.ListAll().Where(a => a.path.StartsWith("File/") || a.path.StartsWith("Help/")).ToList();
        // The resulting order matches SortIndex ascending: Save (5), Open (10), About (2000).
        found.Sort(HomeMenuAttribute.Sort);
        Assert.Equal(new[] { "File/Save", "File/Open", "Help/About" }, found.Select(a => a.path));

        var root = new MenuTreeNode();
        foreach (var attr in found)
        {
            var node = root;
            // Indexing a node by name returns its child and creates it on first use, so
            // "File/Open" walks root, File, Open.
            foreach (var part in attr.path.Split('/')) node = node[part];
            node.SetMenu(attr);
        }
        Assert.Equal(new[] { "File", "Help" }, root.Select(n => n.GetName()));
        var file = new MenuItem(root["File"]);
        // Both File entries have a SortIndex below 1000, so they fall into the single group in
        // sort order.
        Assert.Equal(new[] { "Save", "Open" }, file.Menu.Single().Select(li => li.name));
        Assert.Equal(MenuKey.O, file.Menu[0][1].Trigger);

        MenuFixture.Called.Clear();
        file.Menu[0][1].Invoke();
        Assert.Equal(new[] { "open" }, MenuFixture.Called);
    }

    [Fact]
    public void MenuGroupsBySortIndexThousands()
    {
        var root = new MenuTreeNode();
        // 10 and 20 fall in the first thousand and 2500 in the third, which gives the groups [a,
        // c] and [b] even though b was added second.
        root["a"].SetMenu(new HomeMenuAttribute { SortIndex = 10 });
        root["b"].SetMenu(new HomeMenuAttribute { SortIndex = 2500 });
        root["c"].SetMenu(new HomeMenuAttribute { SortIndex = 20 });
        var item = new MenuItem(root);
        Assert.Equal(new[] { new[] { "a", "c" }, new[] { "b" } }, item.Menu.Select(g => g.Select(li => li.name).ToArray()));
    }

    [Fact]
    public void MenuLiInvokesOnlyWhenValidatePasses()
    {
        int calls = 0; bool valid = false;
        // Invoke runs menuEvent only when menuValidate returns true, and a MenuLi with neither
        // delegate set reports IsCallable as false.
        var li = new MenuLi { menuEvent = () => calls++, menuValidate = () => valid };
        li.Invoke();
        Assert.Equal(0, calls);
        valid = true;
        li.Invoke();
        Assert.Equal(1, calls);
        Assert.False(new MenuLi().IsCallable);
    }
}

public class EvravelPartTests
{
    [Fact]
    public void Md5OfAFileIsLowerCaseHex()
    {
        // The file is deleted in finally, so the second call hashes a missing file and must throw
        // an IOException.
        var file = Path.GetTempFileName();
        File.WriteAllText(file, "abc");
        try { Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Evravel.Utils.Md5Util.ComputeFromFile(file)); }
        finally { File.Delete(file); }
        Assert.ThrowsAny<IOException>(() => Evravel.Utils.Md5Util.ComputeFromFile(file));
    }

    [Fact]
    public void XmlToUserFillsPropertiesByElementName()
    {
        var doc = new XmlDocument();
        // Elements are matched to properties by name, and the unknown element has no matching
        // property. Timestamp must parse as a long and ExpirationDate as a DateTime.
        doc.LoadXml("<user><ID>42</ID><Email>a@b.c</Email><Timestamp>1700000000000</Timestamp>" +
                    "<ExpirationDate>2030-01-02T03:04:05</ExpirationDate><userkey>k1</userkey><unknown>x</unknown></user>");
        var user = Evravel.EvravelUtil.XmlToUser(doc.DocumentElement);
        Assert.Equal(42, user.ID);
        Assert.Equal("a@b.c", user.Email);
        Assert.Equal(1700000000000L, user.Timestamp);
        Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), user.ExpirationDate);
        // userkey is read by reflection under its exact lower-case name.
        Assert.Equal("k1", (string)user.GetType().GetProperty("userkey").GetValue(user));
    }
}
