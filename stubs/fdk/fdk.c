/*
 * Stand-in for the host application's FDK C API; not the real FDK. It holds only the calls that
 * the plug-in's helpers import: properties of (document, object, property) kept in memory as ids
 * or ints, where a property that was never set reads 0, and the notification and undo calls,
 * which have no host behind them here. fdk.targets builds it as libfdk.so.
 */
#include <stdlib.h>

typedef unsigned int F_ObjHandleT;
typedef int IntT;

struct property {
	F_ObjHandleT docId, objId;
	IntT propNum;
	unsigned int value;
	struct property *next;
};

static struct property *properties;

static struct property *find(F_ObjHandleT docId, F_ObjHandleT objId, IntT propNum, int add)
{
	struct property *p;

	for (p = properties; p; p = p->next)
		if (p->docId == docId && p->objId == objId && p->propNum == propNum)
			return p;
	if (!add)
		return NULL;
	p = calloc(1, sizeof *p);
	p->docId = docId;
	p->objId = objId;
	p->propNum = propNum;
	p->next = properties;
	properties = p;
	return p;
}

F_ObjHandleT F_ApiGetId(F_ObjHandleT docId, F_ObjHandleT objId, IntT propNum)
{
	struct property *p = find(docId, objId, propNum, 0);
	return p ? p->value : 0;
}

void F_ApiSetId(F_ObjHandleT docId, F_ObjHandleT objId, IntT propNum, F_ObjHandleT setVal)
{
	find(docId, objId, propNum, 1)->value = setVal;
}

IntT F_ApiGetInt(F_ObjHandleT docId, F_ObjHandleT objId, IntT propNum)
{
	return (IntT)F_ApiGetId(docId, objId, propNum);
}

void F_ApiSetInt(F_ObjHandleT docId, F_ObjHandleT objId, IntT propNum, IntT setVal)
{
	F_ApiSetId(docId, objId, propNum, (F_ObjHandleT)setVal);
}

/* No host sends events here, so a request for a notification succeeds (0) and does nothing. */
IntT F_ApiNotification(IntT notification, IntT state)
{
	return 0;
}

/* No undo history is kept here. */
void F_ApiUndoEndCheckPoint(F_ObjHandleT docId)
{
}
