-- The catalogue's tables for SQLite, as IDLifeWebAppEntities reads them.
CREATE TABLE UserProfile (id INTEGER PRIMARY KEY, DrupalApiKey TEXT);
CREATE TABLE KeyRights (id INTEGER PRIMARY KEY, text TEXT, href TEXT);
CREATE TABLE ResourceType (id INTEGER PRIMARY KEY, name TEXT);
CREATE TABLE Accessibility (id INTEGER PRIMARY KEY, name TEXT);
CREATE TABLE Language (id INTEGER PRIMARY KEY, name TEXT);
CREATE TABLE Vocabulary (id INTEGER PRIMARY KEY, name TEXT);
CREATE TABLE TechnicalSkills (id INTEGER PRIMARY KEY, name TEXT);
CREATE TABLE Imagery (id INTEGER PRIMARY KEY, name TEXT);
CREATE TABLE "Key" (
  id INTEGER PRIMARY KEY,
  dateAdded DATETIME,
  hitCount INTEGER NOT NULL DEFAULT 0,
  title TEXT,
  LocalResourcePath TEXT,
  url TEXT,
  description TEXT,
  creator TEXT,
  contributor TEXT,
  publisher TEXT,
  publishedYear INTEGER,
  citation TEXT,
  taxonomicScope TEXT,
  taxaContainedList TEXT,
  geographicScope TEXT,
  submitterIsOwner BOOLEAN,
  AllowEmailContact BOOLEAN,
  contactEmail TEXT,
  taxonomicCompleteness TEXT,
  CCRights_id INTEGER REFERENCES KeyRights(id),
  resourceType_id INTEGER REFERENCES ResourceType(id),
  accessibility_id INTEGER REFERENCES Accessibility(id),
  language_id INTEGER REFERENCES Language(id),
  vocabulary_id INTEGER REFERENCES Vocabulary(id),
  technicalSkills_id INTEGER REFERENCES TechnicalSkills(id),
  imagery_id INTEGER REFERENCES Imagery(id),
  userprofile_id INTEGER REFERENCES UserProfile(id)
);
